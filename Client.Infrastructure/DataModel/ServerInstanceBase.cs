namespace Client.Infrastructure.DataModel
{
    /// <summary>A connected server, as the views show it.</summary>
    public class ServerInstanceBase
    {
        public string ConnReference { get; set; }

        public string ServerName { get; set; }
    }
}
