using System;

namespace Client.Infrastructure
{
    public static class TimeZoneConverter
    {
        /// <summary>Time zone that times are displayed in: the local one.</summary>
        public static TimeZoneInfo GetDisplayTimeZoneInfo()
        {
            return TimeZoneInfo.Local;
        }
    }
}
