/*
 * Configures Prism's MEF bootstrapping. It adds the shell assembly to the MEF catalog, takes the
 * module list from configuration and maps StackPanel to the custom region adapter. It then
 * resolves the shell window from the container and shows it. One CallbackLogger instance serves
 * both as the bootstrapper's Logger and as an exported container value, so view models that import
 * it share the logger used during startup.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Client.Shell.ViewModels;
using System.Windows.Controls;
using System.Windows;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Client.Shell.Tools;
using Microsoft.Practices.Prism.Logging;
using Client.Shell.Views;
using Client.Shell.Adapter;

namespace Client.Shell
{
    class Bootstrapper : MefBootstrapper
    {
        /// <summary>
        /// Created with the bootstrapper, so it already exists when Prism calls CreateLogger at the
        /// start of Run, before the other overrides.
        /// </summary>
        private readonly CallbackLogger callbackLogger = new CallbackLogger();

        protected override DependencyObject CreateShell()
        {
            Logger.Log("Bootstrapper - CreateShell", Category.Info, Priority.Low);
            return Container.GetExportedValue<ShellView>();
        }

        protected override void InitializeShell()
        {
            Logger.Log("Bootstrapper - InitializeShell", Category.Info, Priority.Low);

            base.InitializeShell();

            // Shell holds the object returned by CreateShell; it must be a Window, or this cast
            // throws.
            App.Current.MainWindow = (Window)this.Shell;
            App.Current.MainWindow.Show();
        }

        protected override void ConfigureAggregateCatalog()
        {
            Logger.Log("Bootstrapper - ConfigureAggregateCatalog", Category.Info, Priority.Low);

            base.ConfigureAggregateCatalog();

            // Without this catalog entry, exports declared in this assembly, such as
            // ShellViewModel and StackPanelRegionAdapter, could not be resolved.
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(Bootstrapper).Assembly));
        }

        protected override void ConfigureContainer()
        {
            Logger.Log("Bootstrapper - ConfigureContainer", Category.Info, Priority.Low);

            base.ConfigureContainer();

            // Registers the existing instance, so every import of CallbackLogger receives this
            // same object.
            AttributedModelServices.ComposeExportedValue<CallbackLogger>(this.Container, callbackLogger);
        }

        protected override IModuleCatalog CreateModuleCatalog()
        {
            Logger.Log("Bootstrapper - CreateModuleCatalog", Category.Info, Priority.Low);

            // Modules are listed in the application configuration file rather than discovered in
            // code.
            return new ConfigurationModuleCatalog();
        }

        protected override RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            Logger.Log("Bootstrapper - ConfigureRegionAdapterMappings", Category.Info, Priority.Low);

            RegionAdapterMappings mappings = base.ConfigureRegionAdapterMappings();
            if (mappings == null) return null;
            // The service locator is backed by the MEF container by this point; the adapter's
            // Shared creation policy makes this a single instance.
            mappings.RegisterMapping(typeof(StackPanel), ServiceLocator.Current.GetInstance<StackPanelRegionAdapter>());

            return mappings;
        }

        protected override ILoggerFacade CreateLogger()
        {
            return callbackLogger;
        }
    }
}
