using Client.Infrastructure.DataModel;
using Microsoft.Practices.Prism.Events;

namespace Client.Infrastructure.Services
{
    /// <summary>A message for the status line.</summary>
    public class GlobalStatusEvent : CompositePresentationEvent<StatusEvent>
    {
    }

    /// <summary>A server answer that breaks the specification.</summary>
    public class ValidationIssueEvent : CompositePresentationEvent<ValidationEvent>
    {
    }

    /// <summary>The application is busy (true) or idle (false).</summary>
    public class ApplicationBusyEvent : CompositePresentationEvent<bool>
    {
    }

    /// <summary>A server was connected.</summary>
    public class ConnectEvent : CompositePresentationEvent<ServerInstanceBase>
    {
    }

    /// <summary>A connection, given by its connect reference, is to be closed.</summary>
    public class DisconnectEvent : CompositePresentationEvent<string>
    {
    }

    /// <summary>A value item is to be shown on the dashboard.</summary>
    public class AddToDashboardEvent : CompositePresentationEvent<DashboardEvent>
    {
    }
}
