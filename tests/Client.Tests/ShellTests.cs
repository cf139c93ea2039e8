/*
 * Tests the shell's logging, view model and status display without a server. CallbackLogger keeps
 * entries until a callback is set and a replay is requested. ShellViewModel is composed through
 * MEF and turns log entries and published events into its text traces, busy flag and status.
 * GlobalStatusManager shows queued status messages one at a time after Start, asynchronously to
 * the caller, which is why status checks poll with WaitFor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Threading;
using Client.Infrastructure.DataModel;
using Client.Infrastructure.Services;
using Client.Shell.Model;
using Client.Shell.Tools;
using Client.Shell.ViewModels;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Xunit;

namespace Client.Tests
{
    public class ShellTests
    {
        /// <summary>
        /// Polls up to 200 times at 100 ms, about 20 seconds, then evaluates once more so the
        /// caller asserts on the condition itself rather than on the loop.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        [Fact]
        public void CallbackLoggerKeepsItsEntriesAndReplaysThemInOrder()
        {
            CallbackLogger logger = new CallbackLogger();
            List<string> received = new List<string>();
            logger.Log("first", Category.Info, Priority.Low);
            logger.Log("second", Category.Warn, Priority.High);

            // Setting the callback alone delivers nothing: third is still held back, as the empty
            // check shows, until ReplaySavedLogs sends first, second and third in order. Fourth,
            // logged after the replay, goes straight to the callback.
            logger.Callback = (message, category, priority) => received.Add(message + category);
            logger.Log("third", Category.Debug, Priority.None);
            Assert.Empty(received);
            logger.ReplaySavedLogs();
            logger.Log("fourth", Category.Exception, Priority.Medium);

            Assert.Equal(new[] { "firstInfo", "secondWarn", "thirdDebug", "fourthException" }, received);
        }

        [Fact]
        public void ShellViewModelShowsLogsValidationIssuesBusyStateAndStatus()
        {
            CallbackLogger logger = new CallbackLogger();
            // This entry is logged before the view model exists, yet it still shows in the view
            // model's application trace, so entries the logger saved earlier are picked up.
            logger.Log("Bootstrapper - CreateShell", Category.Info, Priority.Low);
            EventAggregator events = new EventAggregator();
            // The catalog holds only ShellViewModel; everything else it is given is added as an
            // exported value.
            CompositionContainer container = new CompositionContainer(new TypeCatalog(typeof(ShellViewModel)));
            container.ComposeExportedValue(logger);
            container.ComposeExportedValue<IEventAggregator>(events);
            container.ComposeExportedValue<IRegionManager>(new RegionManager());
            container.ComposeExportedValue<IModuleManager>(new ModuleManager(new ConfigurationModuleCatalog(), new AggregateCatalog(), container, logger));

            ShellViewModel shell = container.GetExportedValue<ShellViewModel>();
            logger.Log("ConnectModule - Initialize", Category.Debug, Priority.Medium);
            events.GetEvent<ValidationIssueEvent>().Publish(new ValidationEvent { ValidationIssueType = ValidationEventType.ContractConformance, Message = "Invalid alarm state", Details = "state 7" });
            events.GetEvent<ApplicationBusyEvent>().Publish(true);
            events.GetEvent<GlobalStatusEvent>().Publish(new StatusEvent { Type = StatusEventType.Information, Message = "Connect to Plant" });

            // Each log line reads [category][priority] message, ended by CRLF. A validation entry
            // puts the issue type between >> and <<, the details on a tab-indented line, and ends
            // with a --- separator.
            Assert.Equal("[Info][Low] Bootstrapper - CreateShell\r\n[Debug][Medium] ConnectModule - Initialize\r\n", shell.ApplicationLogTrace);
            Assert.Equal(">>ContractConformance<< Invalid alarm state\r\n\tstate 7\r\n---\r\n", shell.ValidationLogTrace);
            Assert.True(shell.IsApplicationBusy);
            // The status message appears asynchronously, so it is polled for instead of being
            // asserted directly.
            Assert.True(WaitFor(() => shell.StatusManager.GlobalStatus != null && shell.StatusManager.GlobalStatus.Message == "Connect to Plant"));
            // Opening the validation log turns the application trace off and opening the
            // application log turns it back on, so one flag switches between the two traces.
            shell.OpenValidationLogCommand.Execute(null);
            Assert.False(shell.IsApplicationLogTraceActive);
            shell.OpenApplicationLogCommand.Execute(null);
            Assert.True(shell.IsApplicationLogTraceActive);
            shell.ClosingCommand.Execute(null);
        }

        [Fact]
        public void GlobalStatusManagerShowsQueuedMessagesInOrderThenClears()
        {
            GlobalStatusManager manager = new GlobalStatusManager();
            List<StatusEvent> shown = new List<StatusEvent>();
            manager.PropertyChanged += (s, e) => shown.Add(manager.GlobalStatus);
            // Both messages are queued before Start, so nothing is shown until the manager runs.
            manager.DisplayStatusMessage(new StatusEvent { Type = StatusEventType.Information, Message = "first" });
            manager.DisplayStatusMessage(new StatusEvent { Type = StatusEventType.Warning, Message = "second" });

            manager.Start();
            // Three property changes are expected: first, then second, then a cleared status with
            // an empty message and the StatusNotification type.
            Assert.True(WaitFor(() => shown.Count >= 3));
            manager.Stop();

            Assert.Equal("first", shown[0].Message);
            Assert.Equal("second", shown[1].Message);
            Assert.Equal("", shown[2].Message);
            Assert.Equal(StatusEventType.StatusNotification, shown[2].Type);
        }
    }
}
