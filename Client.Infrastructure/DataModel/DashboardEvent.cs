using CommonTypes.DataExchange;

namespace Client.Infrastructure.DataModel
{
    /// <summary>A value item to show on the dashboard, with its server.</summary>
    public class DashboardEvent
    {
        public ValueItemTypeBase Item { get; set; }

        public string ServerName { get; set; }

        public string ServerID { get; set; }
    }
}
