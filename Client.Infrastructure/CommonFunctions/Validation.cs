using System;

namespace CommonFunctions.Validation
{
    public static class Validation
    {
        /// <summary>True when the time is set, false when it holds the default value.</summary>
        public static bool ValidateDate(DateTime date)
        {
            return date != DateTime.MinValue;
        }
    }
}
