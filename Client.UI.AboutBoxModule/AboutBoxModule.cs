/*
 * Prism module, found through MEF, that adds the about box toolbar view to the shell's toolbar
 * region. The constructor takes the logger and region manager by import. Initialize logs and then
 * calls AddToolbarEntry, which adds the view only when the region holds no view under that name.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Client.UI.AboutBoxModule.ViewModels;
using Microsoft.Practices.ServiceLocation;
using Client.UI.AboutBoxModule.Views;

namespace Client.UI.AboutBoxModule
{
    [ModuleExport(typeof(AboutBoxModule))]
    public class AboutBoxModule : IModule
    {
        private readonly ILoggerFacade _logger;
        private readonly IRegionManager _regionManager;

        [ImportingConstructor]
        public AboutBoxModule(ILoggerFacade logger, IRegionManager regionManager)
        {
            this._logger = logger;
            this._regionManager = regionManager;
        }

        public void Initialize()
        {
            _logger.Log("AboutBoxModule - Initialize", Category.Debug, Priority.Low);
            AddToolbarEntry();
        }

        private void AddToolbarEntry()
        {
            // The region indexer requires a region named ToolbarRegion to be registered before
            // this module initializes.
            IRegion toolbarRegion = _regionManager.Regions["ToolbarRegion"];
            object aboutboxToolBarLink = toolbarRegion.GetView("AboutBoxToolbarView");
            // Checking by view name keeps a second initialization from adding a duplicate toolbar
            // entry.
            if (aboutboxToolBarLink == null)
            {
                _logger.Log("AboutBox - AddToolBar", Category.Debug, Priority.Low);
                // The view is resolved through the service locator so MEF builds it and satisfies
                // its exports.
                var toolbarToAdd = ServiceLocator.Current.GetInstance<AboutBoxToolbarView>();
                toolbarRegion.Add(toolbarToAdd, "AboutBoxToolbarView");
            }
        }
    }
}
