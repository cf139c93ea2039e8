/*
 * Extends the base connection with a settable REST service client, which stays null until
 * assigned.
 */
using Client.Communication.Rest.Services;
using Client.Infrastructure.DataModel;

namespace Client.Communication.Rest.Services
{
    public class RestConnection : BaseConnection
    {
        public IRestService Client { get; set; }
    }
}
