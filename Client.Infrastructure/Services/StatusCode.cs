using System;
using Client.Infrastructure.Constants;

namespace Client.Infrastructure.Services
{
    public static class StatusCode
    {
        /// <summary>Text of a connection state returned by the communication modules.</summary>
        public static string GetStatusCodeString(int code)
        {
            if (Enum.IsDefined(typeof(StatusCodes), code))
            {
                return string.Format("{0} ({1})", (StatusCodes)code, code);
            }
            return string.Format("Unknown status code ({0})", code);
        }
    }
}
