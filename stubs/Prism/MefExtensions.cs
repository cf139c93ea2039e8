// Stand-in for Prism 4's MEF extensions (Microsoft.Practices.Prism.MefExtensions): the bootstrapper,
// the ModuleExport attribute and the service locator over the MEF container.
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.MefExtensions.Modularity
{
    /// <summary>Exports a module as IModule, with its class name as ModuleName.</summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleExportAttribute : ExportAttribute
    {
        public ModuleExportAttribute(Type moduleType)
            : base(typeof(IModule))
        {
            ModuleName = moduleType.Name;
        }

        /// <summary>
        /// Only ModuleName is exported as metadata; Prism's attribute also carries ModuleType,
        /// InitializationMode and DependsOnModuleNames.
        /// </summary>
        public string ModuleName { get; private set; }
    }
}

namespace Microsoft.Practices.Prism.MefExtensions
{
    public class MefServiceLocatorAdapter : IServiceLocator
    {
        private readonly CompositionContainer _Container;

        public MefServiceLocatorAdapter(CompositionContainer container)
        {
            _Container = container;
        }

        public object GetInstance(Type serviceType, string key)
        {
            string contractName = key ?? AttributedModelServices.GetContractName(serviceType);
            Lazy<object, object>[] exports;
            try
            {
                exports = _Container.GetExports(serviceType, null, contractName).ToArray();
            }
            catch (Exception ex)
            {
                throw new ActivationException(string.Format("Cannot create {0}", contractName), ex);
            }
            if (exports.Length == 0)
            {
                throw new ActivationException(string.Format("No export for {0}", contractName), null);
            }
            // With several matching exports this stub returns the first, while Prism's adapter
            // takes the single one and fails with an ActivationException.
            return exports[0].Value;
        }

        public TService GetInstance<TService>()
        {
            return (TService)GetInstance(typeof(TService), null);
        }

        public TService GetInstance<TService>(string key)
        {
            return (TService)GetInstance(typeof(TService), key);
        }
    }

    /// <summary>Sets up logger, modules, MEF container, service locator, regions and shell, then loads the modules.</summary>
    public abstract class MefBootstrapper
    {
        protected ILoggerFacade Logger { get; set; }

        protected IModuleCatalog ModuleCatalog { get; set; }

        protected AggregateCatalog AggregateCatalog { get; set; }

        protected CompositionContainer Container { get; set; }

        protected DependencyObject Shell { get; set; }

        public void Run()
        {
            Logger = CreateLogger();
            ModuleCatalog = CreateModuleCatalog();
            AggregateCatalog = new AggregateCatalog();
            ConfigureAggregateCatalog();
            Container = new CompositionContainer(AggregateCatalog);
            ConfigureContainer();
            MefServiceLocatorAdapter locator = new MefServiceLocatorAdapter(Container);
            ServiceLocator.SetLocatorProvider(() => locator);
            RegionAdapterMappings mappings = ConfigureRegionAdapterMappings();
            if (mappings != null)
            {
                Container.ComposeExportedValue(mappings);
            }
            Shell = CreateShell();
            if (Shell != null)
            {
                InitializeShell();
            }
            Container.GetExportedValue<IModuleManager>().Run();
        }

        /// <summary>
        /// Abstract here, unlike Prism, whose bootstrapper gives a TextLogger and an empty
        /// ModuleCatalog by default.
        /// </summary>
        protected abstract ILoggerFacade CreateLogger();

        protected abstract IModuleCatalog CreateModuleCatalog();

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        protected virtual void ConfigureAggregateCatalog()
        {
        }

        protected virtual void ConfigureContainer()
        {
            Container.ComposeExportedValue<ILoggerFacade>(Logger);
            Container.ComposeExportedValue<IModuleCatalog>(ModuleCatalog);
            Container.ComposeExportedValue<IEventAggregator>(new EventAggregator());
            Container.ComposeExportedValue<IRegionBehaviorFactory>(new RegionBehaviorFactory());
            Container.ComposeExportedValue<IRegionManager>(new RegionManager());
            Container.ComposeExportedValue<IModuleManager>(new ModuleManager(ModuleCatalog, AggregateCatalog, Container, Logger));
        }

        protected virtual RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            IRegionBehaviorFactory behaviorFactory = Container.GetExportedValue<IRegionBehaviorFactory>();
            RegionAdapterMappings mappings = new RegionAdapterMappings();
            // Prism also maps Selector to its own adapter; here a Selector falls back to the
            // ItemsControl adapter through the base-type walk in GetMapping.
            mappings.RegisterMapping(typeof(ContentControl), new ContentControlRegionAdapter(behaviorFactory));
            mappings.RegisterMapping(typeof(ItemsControl), new ItemsControlRegionAdapter(behaviorFactory));
            return mappings;
        }
    }
}
