/*
 * Prism module, found through its MEF export, that places the navigation bar view into the shell.
 * Prism builds the module with the logger and region manager injected, then calls Initialize.
 * Initialize logs and registers NavigationBarView with the region named NavigationBarRegion.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Client.UI.NavigationBarModule.Views;

namespace Client.UI.NavigationBarModule
{
    [ModuleExport(typeof(NavigationBarModule))]
    public class NavigationBarModule : IModule
    {
        readonly ILoggerFacade Logger;
        readonly IRegionManager RegionManager;

        [ImportingConstructor]
        public NavigationBarModule(
            ILoggerFacade logger, IRegionManager regionManager)
        {
            Logger = logger;
            RegionManager = regionManager;
        }

        public void Initialize()
        {
            Logger.Log("NavigationBarModule - Initialize", Category.Info, Priority.Medium);
            AddNavigationBar();
        }

        private void AddNavigationBar()
        {
            Logger.Log("NavigationBarModule - AddNavigationBar", Category.Info, Priority.Medium);
            // View discovery: Prism creates and shows the view whenever that region appears,
            // rather than adding it right now.
            RegionManager.RegisterViewWithRegion("NavigationBarRegion", typeof(NavigationBarView));
        }

    }
}
