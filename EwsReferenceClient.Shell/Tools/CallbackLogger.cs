using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Logging;

namespace Client.Shell.Tools
{
    /// <summary>
    /// The application's logger: keeps its entries until a callback is set, which ReplaySavedLogs
    /// hands them to in order; from then on each entry goes straight to the callback.
    /// </summary>
    public class CallbackLogger : ILoggerFacade
    {
        private readonly Queue<Tuple<string, Category, Priority>> _SavedLogs = new Queue<Tuple<string, Category, Priority>>();

        public Action<string, Category, Priority> Callback { get; set; }

        public void Log(string message, Category category, Priority priority)
        {
            lock (_SavedLogs)
            {
                // Once anything is queued, new entries queue behind it. A message logged before or
                // during a replay therefore never overtakes older ones.
                if (Callback == null || _SavedLogs.Count > 0)
                {
                    _SavedLogs.Enqueue(Tuple.Create(message, category, priority));
                    return;
                }
            }
            // Called outside the lock, so a slow callback doesn't hold up other threads that are
            // logging.
            Callback(message, category, priority);
        }

        public void ReplaySavedLogs()
        {
            lock (_SavedLogs)
            {
                // Stops if Callback is cleared and leaves the rest queued for a later replay.
                while (Callback != null && _SavedLogs.Count > 0)
                {
                    Tuple<string, Category, Priority> entry = _SavedLogs.Dequeue();
                    Callback(entry.Item1, entry.Item2, entry.Item3);
                }
            }
        }
    }
}
