// Stand-in for Prism 4's Microsoft.Practices.Prism.Modularity: modules read from the app's config,
// loaded into the MEF catalog and initialized in the order the config lists them.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.Practices.Prism.Logging;

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    public class ModuleInfo
    {
        public string ModuleName { get; set; }

        /// <summary>File of the module's assembly, relative to the application's folder.</summary>
        public string Ref { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }
    }

    /// <summary>The modules of the "modules" section of the application's config file.</summary>
    public class ConfigurationModuleCatalog : IModuleCatalog
    {
        public IEnumerable<ModuleInfo> Modules
        {
            get
            {
                XmlNode section = ConfigurationManager.GetSection("modules") as XmlNode;
                if (section == null) return Enumerable.Empty<ModuleInfo>();
                // Reads only moduleName and assemblyFile, and rereads the config on every
                // enumeration; Prism's catalog also reads moduleType, startupLoaded and
                // dependencies.
                return section.SelectNodes("module").Cast<XmlElement>().Select(module => new ModuleInfo
                {
                    ModuleName = module.GetAttribute("moduleName"),
                    Ref = module.GetAttribute("assemblyFile")
                }).ToList();
            }
        }
    }

    /// <summary>Handler of the "modules" config section: hands the section on as XML.</summary>
    public class ModulesConfigurationSection : IConfigurationSectionHandler
    {
        /// <summary>
        /// Prism's ModulesConfigurationSection is a ConfigurationSection with typed elements, not a
        /// handler that returns the raw XML.
        /// </summary>
        public object Create(object parent, object configContext, XmlNode section)
        {
            return section;
        }
    }

    public class LoadModuleCompletedEventArgs : EventArgs
    {
        public LoadModuleCompletedEventArgs(ModuleInfo moduleInfo, Exception error)
        {
            ModuleInfo = moduleInfo;
            Error = error;
        }

        public ModuleInfo ModuleInfo { get; private set; }

        public Exception Error { get; private set; }
    }

    /// <summary>
    /// Empty here and never raised by this ModuleManager; Prism's carries the module and its
    /// download progress.
    /// </summary>
    public class ModuleDownloadProgressChangedEventArgs : EventArgs
    {
    }

    public interface IModuleManager
    {
        event EventHandler<ModuleDownloadProgressChangedEventArgs> ModuleDownloadProgressChanged;

        event EventHandler<LoadModuleCompletedEventArgs> LoadModuleCompleted;

        void Run();
    }

    public class ModuleManager : IModuleManager
    {
        private readonly IModuleCatalog _ModuleCatalog;
        private readonly AggregateCatalog _AggregateCatalog;
        private readonly CompositionContainer _Container;
        private readonly ILoggerFacade _Logger;

        public ModuleManager(IModuleCatalog moduleCatalog, AggregateCatalog aggregateCatalog, CompositionContainer container, ILoggerFacade logger)
        {
            _ModuleCatalog = moduleCatalog;
            _AggregateCatalog = aggregateCatalog;
            _Container = container;
            _Logger = logger;
        }

        public event EventHandler<ModuleDownloadProgressChangedEventArgs> ModuleDownloadProgressChanged;

        public event EventHandler<LoadModuleCompletedEventArgs> LoadModuleCompleted;

        /// <summary>
        /// Loads every listed module without dependency ordering, and the rethrow in LoadModule
        /// stops the rest; Prism lets a LoadModuleCompleted handler mark the error handled.
        /// </summary>
        public void Run()
        {
            foreach (ModuleInfo moduleInfo in _ModuleCatalog.Modules)
            {
                LoadModule(moduleInfo);
            }
        }

        private void LoadModule(ModuleInfo moduleInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(moduleInfo.Ref))
                {
                    _AggregateCatalog.Catalogs.Add(new AssemblyCatalog(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, moduleInfo.Ref)));
                }

                var module = _Container.GetExports<IModule, IDictionary<string, object>>()
                    .FirstOrDefault(export => Equals(export.Metadata["ModuleName"], moduleInfo.ModuleName));
                if (module == null)
                {
                    throw new InvalidOperationException(string.Format("Module {0} has no ModuleExport", moduleInfo.ModuleName));
                }
                module.Value.Initialize();
            }
            catch (Exception ex)
            {
                _Logger.Log(string.Format("ModuleManager - {0} failed to load: {1}", moduleInfo.ModuleName, ex), Category.Exception, Priority.High);
                RaiseLoadModuleCompleted(moduleInfo, ex);
                throw;
            }
            RaiseLoadModuleCompleted(moduleInfo, null);
        }

        private void RaiseLoadModuleCompleted(ModuleInfo moduleInfo, Exception error)
        {
            EventHandler<LoadModuleCompletedEventArgs> handler = LoadModuleCompleted;
            if (handler != null) handler(this, new LoadModuleCompletedEventArgs(moduleInfo, error));
        }
    }
}
