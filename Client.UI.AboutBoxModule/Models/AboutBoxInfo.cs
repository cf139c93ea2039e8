/*
 * Collects version details of the assemblies loaded in the current application domain into an
 * observable list for data binding. ScanAssemblies walks each loaded assembly and logs its name
 * and version. It skips global assembly cache and dynamic assemblies, and appends an
 * AssemblyDetails entry for each of the rest. It raises a single change notification for
 * AssembliesInfosStruct when the loop ends, while the collection raises its own event on each add.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Practices.Prism.Logging;

namespace Client.UI.AboutBoxModule.Models
{
    public class AboutBoxInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Flat record of one assembly's name, version parts, location and file comments, all kept
        /// as strings for display.
        /// </summary>
        public class AssemblyDetails
        {
            public string assemblyName
            {
                get;
                set;
            }
            public string major
            {
                get;
                set;
            }
            public string majorRev
            {
                get;
                set;
            }
            public string minor
            {
                get;
                set;
            }
            public string minorRev
            {
                get;
                set;
            }
            public string version
            {
                get;
                set;
            }
            public string codeBase
            {
                get;
                set;
            }
            public string description
            {
                get;
                set;
            }
            public string fullName
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Starts as an empty, non-null collection so ScanAssemblies can add to it directly. Each
        /// scan appends without clearing, so repeated scans accumulate entries.
        /// </summary>
        private ObservableCollection<AssemblyDetails> _assembliesInfoStruct = new ObservableCollection<AssemblyDetails>();
        public ObservableCollection<AssemblyDetails> AssembliesInfosStruct
        {
            get { return _assembliesInfoStruct; }
            // Replacing the whole collection raises PropertyChanged so bindings switch to the new
            // instance, and later scans add to that instance.
            set
            {
                _assembliesInfoStruct = value;
                OnPropertyChanged("AssembliesInfosStruct");
            }
        }
        public void ScanAssemblies(ILoggerFacade logger)
        {
        Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
        logger.Log("AboutBox - CurrentDomainAssemblies ", Category.Debug, Priority.Low);
        foreach (var a in assemblies)
        {
          string assemblyFullName = string.Format("* {0}", a.GetName());
          var assemblyName = a.GetName();
          var version = assemblyName.Version;

          // An exception from logging, the Uri conversion or the file version lookup is caught
          // below. It skips only this assembly, and the scan continues with the next one.
          try
          {
            logger.Log("AboutBox - " + assemblyFullName, Category.Debug, Priority.Low);
            logger.Log("AboutBox - Version:" + string.Format("{0}: {1}.{2}.{3}.{4} - {5}", assemblyName.Name, version.Major, version.Minor, version.Build, version.Revision, version.Revision), Category.Debug, Priority.Low);
            //if locally dynamic, not worth to display
            if (a.GlobalAssemblyCache || a.IsDynamic)
                continue;
            //handle uridecode using "Uri"
            string localPath = new Uri(assemblyName.CodeBase).LocalPath; //local path!

            var completeInfo = new AssemblyDetails
                                       {
                                           assemblyName = assemblyName.Name,
                                           major = version.Major.ToString(),
                                           majorRev = version.MajorRevision.ToString(),
                                           minor = version.Minor.ToString(),
                                           minorRev = version.MinorRevision.ToString(),
                                           version = string.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision),
                                           codeBase = assemblyName.CodeBase,
                                           fullName = assemblyFullName,
                                           description = System.Diagnostics.FileVersionInfo.GetVersionInfo(localPath).Comments
                                       };
            _assembliesInfoStruct.Add(completeInfo);
          }
          catch
          { }
        }
        // Raised once after the loop, even when no assembly was added.
        OnPropertyChanged("AssembliesInfosStruct");
      }

      public event PropertyChangedEventHandler PropertyChanged;
      /// <summary>
      /// Does nothing when no handler is subscribed.
      /// </summary>
      protected internal void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

    }
}
