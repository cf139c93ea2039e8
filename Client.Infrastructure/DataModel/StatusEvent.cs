/*
 * A status-line message with a severity; StatusEventType numbers its members from 0
 * (StatusNotification) to 4 (Error) in declaration order.
 */
namespace Client.Infrastructure.DataModel
{
    public enum StatusEventType
    {
        StatusNotification,
        Information,
        Caution,
        Warning,
        Error
    }

    /// <summary>A message for the shell's status line.</summary>
    public class StatusEvent
    {
        public StatusEventType Type { get; set; }

        public string Message { get; set; }
    }
}
