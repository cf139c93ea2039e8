/*
 * Prism loads this module through MEF. On Initialize it logs, resolves DashboardViewModel from the
 * service locator, and adds DashboardToolbarView to ToolbarRegion under that name unless a view
 * with that name is already there.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.MefExtensions.Modularity;

using Client.Infrastructure.Services;
using Client.UI.DashboardModule.Views;
using Client.UI.DashboardModule.ViewModels;
using Microsoft.Practices.ServiceLocation;

namespace Client.UI.DashboardModule
{
    [ModuleExport(typeof(DashboardModule))]
    public class DashboardModule : IModule
    {
        private ILoggerFacade Logger;
        private IRegionManager RegionManager;

        [ImportingConstructor]
        public DashboardModule(ILoggerFacade logger, IRegionManager regionManager)
        {
            Logger = logger;
            RegionManager = regionManager;
        }

        public void Initialize()
        {
            Logger.Log("DashboardModule - Initialize", Category.Info, Priority.Medium);
            // The returned instance is discarded, so this call is made only for the resolution
            // itself.
            ServiceLocator.Current.GetInstance<DashboardViewModel>();
            AddToolbarEntry();
        }        

        private void AddToolbarEntry()
        {
            IRegion region = RegionManager.Regions["ToolbarRegion"];

            
            // The name lookup stops a repeated call from adding a second toolbar view.
            object isAdded = region.GetView("DashboardToolbarView");

            if (isAdded == null)
            {
                Logger.Log("DashboardModule - AddToToolbar", Category.Info, Priority.Medium);
                region.Add(ServiceLocator.Current.GetInstance<DashboardToolbarView>(), "DashboardToolbarView");
            }
        }
      
    }
}
