/*
 * A plain data holder pairing an identifier and a display name with a navigation path; it has no
 * behavior.
 */
namespace Client.UI.ServerManagerModule.Resources
{
    public class ServerNavigationItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string navigationPath { get; set; }
    }
}
