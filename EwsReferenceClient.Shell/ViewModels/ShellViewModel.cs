/*
 * Backs the main shell window. It exposes commands for navigation, context switching, closing and
 * log handling, plus text properties that bindings display. The constructor registers commands
 * with the shared ApplicationCommands, starts a GlobalStatusManager and subscribes to status,
 * validation and busy events on the UI thread. OnImportsSatisfied then attaches the imported
 * CallbackLogger so Prism log entries collect in ApplicationLogTrace. Navigation targets
 * ContentRegion, and the journal captured from the last completed navigation drives context
 * switching.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using Client.Infrastructure;
using Client.Infrastructure.DataModel;
using Client.Infrastructure.Services;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Prism.Modularity;
using Client.Shell.Tools;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;
using Client.Shell.Model;

namespace Client.Shell.ViewModels
{
    [Export]
    public class ShellViewModel : NotificationObject, IPartImportsSatisfiedNotification, INotifyPropertyChanged
    {
        #region Properties

        public DelegateCommand<object> ClosingCommand { get; private set; }
        public DelegateCommand<object> NavigateCommand { get; private set; }
        public DelegateCommand<object> SwitchContextCommand { get; private set; }
        public DelegateCommand<object> ShowAboutBoxCommand { get; private set; }
        public DelegateCommand<object> SaveLogCommand { get; private set; }
        public DelegateCommand<object> OpenValidationLogCommand { get; private set; }
        public DelegateCommand<object> OpenApplicationLogCommand { get; private set; }

        public TimeZoneInfo DisplayTimeZoneInfo
        {
            get; set;
        }

        private bool _IsApplicationBusy;
        public bool IsApplicationBusy
        {
            get { return _IsApplicationBusy; }
            set { _IsApplicationBusy = value; this.OnPropertyChanged("IsApplicationBusy"); }
        }

        private GlobalStatusManager _StatusManager;

        public GlobalStatusManager StatusManager
        {
            get { return _StatusManager; }
            set { _StatusManager = value; this.OnPropertyChanged("StatusManager"); }
        }

        private string _loggerTrace;

        public string LoggerTrace
        {
            get { return _loggerTrace; }
            set { _loggerTrace = value; this.OnPropertyChanged("LoggerTrace"); }
        }

         /// <summary>
         /// True selects the application log, false the validation log; the two Open*Log commands
         /// switch it.
         /// </summary>
         private bool _IsApplicationLogTraceActive;

        public bool IsApplicationLogTraceActive
        {
            get { return _IsApplicationLogTraceActive; }
            set { _IsApplicationLogTraceActive = value; this.OnPropertyChanged("IsApplicationLogTraceActive"); }
        }
        
        /// <summary>
        /// Each Log call appends one line; nothing in this class trims it.
        /// </summary>
        private string _ApplicationLogTrace;

        public string ApplicationLogTrace
        {
            get { return _ApplicationLogTrace; }
            set { _ApplicationLogTrace = value; this.OnPropertyChanged("ApplicationLogTrace"); }
        }

        private string _ValidationLogTrace;

        public string ValidationLogTrace
        {
            get { return _ValidationLogTrace; }
            set { _ValidationLogTrace = value; this.OnPropertyChanged("ValidationLogTrace"); }
        }

        private string _AppName;

        public string AppName
        {
            get { return _AppName; }
            set
            {
                // This setter and the AppVersion setter skip the notification when the value is
                // unchanged, unlike the other setters.
                if (_AppName == value) return;
                _AppName = value;
                OnPropertyChanged("AppName");
            }
        }

        private string _AppVersion;

        public string AppVersion
        {
            get { return _AppVersion; }
            set
            {
                if (_AppVersion == value) return;
                _AppVersion = value;
                OnPropertyChanged("AppVersion");
            }
        }

        /// <summary>
        /// Field imports are set after the constructor returns, so ModuleManager and CbkLogger are
        /// null inside the constructor and usable only from OnImportsSatisfied onward.
        /// </summary>
        [Import(AllowRecomposition=false)]
        private IModuleManager ModuleManager = null;
        [Import(AllowRecomposition = false)]
        private CallbackLogger CbkLogger = null;

        IRegionManager RegionManager;
        IEventAggregator EventAggregator;
        /// <summary>
        /// Stays null until a navigation completes, so SwitchContext does nothing before then.
        /// </summary>
        IRegionNavigationJournal Journal;
        
        #endregion // Properties

        #region Ctor
        [ImportingConstructor]
        public ShellViewModel(IRegionManager regionManager, IEventAggregator events)
        {
            // Busy holds only while the constructor runs and is cleared at its end.
            this.IsApplicationBusy = true;
            //Setup Prism
            RegionManager = regionManager;
            EventAggregator = events;
            NavigateCommand = new DelegateCommand<object>(this.Navigate);
            // Registering with the shared ApplicationCommands lets an invocation of those commands
            // anywhere reach the handlers here.
            ApplicationCommands.NavigateCommand.RegisterCommand(this.NavigateCommand);

            SwitchContextCommand = new DelegateCommand<object>(this.SwitchContext);
            ApplicationCommands.SwitchContextCommand.RegisterCommand(this.SwitchContextCommand);

            ClosingCommand = new DelegateCommand<object>(this.ClosingApplication);
            ApplicationCommands.ExitCommand.RegisterCommand(this.ClosingCommand);

            SaveLogCommand = new DelegateCommand<object>(this.SaveLog);
            OpenValidationLogCommand = new DelegateCommand<object>(this.OpenValidationLog);
            OpenApplicationLogCommand = new DelegateCommand<object>(this.OpenApplicationLog);

            // Start Status Manager
            this.StatusManager = new Model.GlobalStatusManager();
            // The manager's loop runs from here until ClosingApplication stops it; the
            // subscriptions below deliver on the UI thread, and status events are only forwarded
            // to the manager's queue.
            this.StatusManager.Start();
            // Subscribe for Status Updates
            EventAggregator.GetEvent<GlobalStatusEvent>().Subscribe(GlobalStatusEventHandler, ThreadOption.UIThread);
            // Subscribe for Validation Issues
            EventAggregator.GetEvent<ValidationIssueEvent>().Subscribe(ValidationEventHandler, ThreadOption.UIThread);
            // Subscribe for busy
            EventAggregator.GetEvent<ApplicationBusyEvent>().Subscribe(ApplicationBusyHandler, ThreadOption.UIThread);
 
            // General init
            this.IsApplicationLogTraceActive = true;

            // Ex: "EWS Reference Client v2.0 Beta"
            this.AppName = "EWS Reference Client";
            this.AppVersion = "V2.0 Beta";

            this.DisplayTimeZoneInfo = TimeZoneConverter.GetDisplayTimeZoneInfo();

            this.IsApplicationBusy = false;
        }
        #endregion // Ctor

        #region Methods
        public void Log(string message, Category category, Priority priority)
        {
            // Appends "[category][priority] message" plus CRLF; e.g. Log("Start", Category.Info,
            // Priority.Low) adds "[Info][Low] Start".
            this.ApplicationLogTrace += String.Format(CultureInfo.CurrentUICulture, "[{0}][{1}] {2}\r\n", category, priority, message);
        }

        private void ClosingApplication(object obj)
        {
            // Ends the status manager's loop after its current sleep.
            this.StatusManager.Stop();
        }

        private void SaveLog(object obj)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
            dialog.FilterIndex = 1;
            // Uses the WinForms dialog. The chosen file is overwritten (append is false), and both
            // traces are written from their backing fields; a null trace writes nothing.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Write log to file
                if (dialog.FileName.Length > 0)
                {
                    using (System.IO.StreamWriter file = new System.IO.StreamWriter(dialog.FileName, false))
                    {
                        file.Write("---- Logging Data ----\r\n");
                        file.Write(this._ApplicationLogTrace);

                        file.Write("\r\n---- Validation Issues ----\r\n");
                        file.Write(this._ValidationLogTrace);
                    }
                }
            }
        }

        private void OpenApplicationLog(object obj)
        {
            this.IsApplicationLogTraceActive = true;
        }

        private void OpenValidationLog(object obj)
        {
            this.IsApplicationLogTraceActive = false;
        }

        private void Navigate(object navigatePath)
        {
            // The request is logged even when the path is null; a null path then skips navigation,
            // so NavigateCompleted does not run.
            CbkLogger.Log(String.Format("Navigation - Request to {0}", navigatePath), Category.Info, Priority.Low);

            if (navigatePath != null)
                RegionManager.RequestNavigate("ContentRegion", navigatePath.ToString(), this.NavigateCompleted);
        }

        private void SwitchContext(object context)
        {
            if (Journal != null)
            {
                CbkLogger.Log("SwitchContext", Category.Info, Priority.Low); 
                // Goes back one entry when possible, and otherwise walks forward to the newest
                // entry; with history A then B, repeated calls toggle between A and B.
                if (Journal.CanGoBack)
                    Journal.GoBack();
                else
                    while (Journal.CanGoForward)
                        Journal.GoForward();
            }
        }

        private void NavigateCompleted(NavigationResult result)
        {
            CbkLogger.Log(String.Format("Navigation - Completed to {0}", result.Context.Uri), Category.Info, Priority.Low); 
            // Keeps the journal of the navigated region so SwitchContext can move through its
            // history.
            Journal = result.Context.NavigationService.Journal;
        }

        private void ApplicationBusyHandler(bool obj)
        {
             this.IsApplicationBusy = obj;
        }

        private void ValidationEventHandler(ValidationEvent obj)
        {
            // Each issue becomes three lines: ">>type<< message", then the details indented by a
            // tab, then a "---" separator.
            this.ValidationLogTrace += String.Format(CultureInfo.CurrentUICulture, ">>{0}<< {1}\r\n\t{2}\r\n---\r\n", obj.ValidationIssueType, obj.Message, obj.Details);
        }

        private void GlobalStatusEventHandler(StatusEvent obj)
        {
            // Only enqueues; the manager's worker decides when the message reaches GlobalStatus.
            this.StatusManager.DisplayStatusMessage(obj);
        }
        #endregion

        #region IPartImportsSatisfiedNotification Members

        /// <summary>
        /// MEF calls this after the field imports are set; Callback is assigned before
        /// ReplaySavedLogs, so whatever the replay emits reaches Log.
        /// </summary>
        public void OnImportsSatisfied()
        {
            //Enable logging
             this.CbkLogger.Callback = this.Log;
             this.CbkLogger.ReplaySavedLogs();

            //Enable module status updates
            this.ModuleManager.LoadModuleCompleted += new EventHandler<LoadModuleCompletedEventArgs>(ModuleManager_LoadModuleCompleted);
            this.ModuleManager.ModuleDownloadProgressChanged += new EventHandler<ModuleDownloadProgressChangedEventArgs>(ModuleManager_ModuleDownloadProgressChanged);
 
        }

        void ModuleManager_ModuleDownloadProgressChanged(object sender, ModuleDownloadProgressChangedEventArgs e)
        {
        }

        void ModuleManager_LoadModuleCompleted(object sender, LoadModuleCompletedEventArgs e)
        {
            // Adds one log line for each loaded module, named by ModuleInfo.ModuleName.
            CbkLogger.Log(String.Format("{0} - LoadModuleCompleted", e.ModuleInfo.ModuleName), Category.Info, Priority.Low);
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Hides the base class event; because this class lists INotifyPropertyChanged itself, the
        /// interface maps to this event, which OnPropertyChanged raises.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        #endregion // INotifyPropertyChanged Members
    }
}
