/*
 * View model for the about box, exported through MEF. The constructor keeps the logger and region
 * manager and creates an AboutBoxInfo, then scans the loaded assemblies at once so the data is
 * ready before a view binds to aboutBoxInfo. As a navigation target it accepts every request, and
 * on navigation to or from it, it looks up AboutBoxMenuView in the menu bar region and logs.
 */
using Client.UI.AboutBoxModule.Models;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;
using Client.Infrastructure;
using Microsoft.Practices.Prism.Events;
using System.ComponentModel.Composition;

namespace Client.UI.AboutBoxModule.ViewModels
{
    [Export]
    public class AboutBoxViewModel : ViewModelBase, INavigationAware
    {
        private readonly IRegionManager _RegionManager;
        private readonly ILoggerFacade _logger;

        [ImportingConstructor]
        public AboutBoxViewModel(ILoggerFacade logger, IRegionManager regions,  IEventAggregator eventAggregator)
            : base(logger, eventAggregator)
        {
            _logger = logger;
            _logger.Log("AboutBoxViewModel - ViewModelInitialize", Category.Debug, Priority.Low);
            _RegionManager = regions;
            _aboutBoxInfo = new AboutBoxInfo();
            _aboutBoxInfo.ScanAssemblies(_logger);
        }

        private void ShowAboutBox(object obj)
        {
            Logger.Log("AboutBox - ShowAboutBox", Category.Debug, Priority.Low);
        }

        private AboutBoxInfo _aboutBoxInfo;

        public AboutBoxInfo aboutBoxInfo
        {
            get { return _aboutBoxInfo; }
            set
            {
                // Assigning the same instance returns early, and neither path raises a change
                // notification.
                if (_aboutBoxInfo == value) return;

                _aboutBoxInfo = value;
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance for every navigation to its view
            // instead of creating a new one.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            IRegion menuBarRegion = _RegionManager.Regions["MenuBarRegion"];
            object aboutMenuBar = menuBarRegion.GetView("AboutBoxMenuView");
            _logger.Log("AboutBox - RemoveMenuBar", Category.Debug, Priority.Low);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // MenuBarRegion must already be registered, or the region indexer throws.
            IRegion menuBarRegion = _RegionManager.Regions["MenuBarRegion"];
            object aboutMenuBar = menuBarRegion.GetView("AboutBoxMenuView");
            if (aboutMenuBar == null)
            {
                _logger.Log("AboutBoxModule AddMenuBar", Category.Debug, Priority.Low);
            }
        }
    }
}
