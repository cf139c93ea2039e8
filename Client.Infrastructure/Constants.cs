/*
 * Numeric results: StatusCodes gives 0 for success and negative values for failures, which
 * StatusCode.GetStatusCodeString turns into text; ResultCodes holds the alarm services' success
 * value.
 */
namespace Client.Infrastructure.Constants
{
    /// <summary>Connection states returned by the communication modules.</summary>
    public enum StatusCodes
    {
        Good = 0,
        CommunicationError = -1,
        /// <summary>
        /// No member has the value -2, so -2 is shown as an unknown status code.
        /// </summary>
        InvalidParameter = -3,
        NoValidServerInformation = -4,
        ConnectionListFailure = -5,
        UnknownConnection = -6,
        WrongProtocol = -7,
        AuthenticationFailed = -8,
        UnsupportedContentType = -9
    }
}

namespace Client.Infrastructure.Services.SE_Services.COMMON.Services.CommonAlarmService
{
    /// <summary>Results of the alarm services.</summary>
    public enum ResultCodes
    {
        Success = 0
    }
}
