using System.ComponentModel.Composition;
using System.Windows;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Client.UI.ConnectModule.Views;
using Microsoft.Practices.ServiceLocation;

namespace Client.UI.ConnectModule
{
  /// <summary>
  /// Exported through MEF so the Prism module catalog can find this module; the importing
  /// constructor supplies the logger and the region manager.
  /// </summary>
  [ModuleExport(typeof(ConnectModule))]
  public class ConnectModule : IModule
  {
    private readonly ILoggerFacade Logger;
    private readonly IRegionManager RegionManager;
    
    [ImportingConstructor]
    public ConnectModule(
      ILoggerFacade logger,
      IRegionManager regionManager)
    {
      this.Logger = logger;
      this.RegionManager = regionManager;
    }

    /// <summary>
    /// Order matters only for layout: the toolbar entry goes in first, then the connect view and
    /// its menu bar.
    /// </summary>
    public void Initialize()
    {
      Logger.Log("ConnectModule - Initialize", Category.Info, Priority.Medium);

      // Add the "connect" entry to the toolbar area
      AddToolbarEntry();

      // By default: request loading the connect view to the content area (also visualize the corresponding menu bar)
      ShowConnectView();
    }

    /// <summary>
    /// Adds the entry to the toolbar region
    /// </summary>
    private void AddToolbarEntry()
    {
      // The shell must have registered this region name before Initialize runs.
      IRegion toolbarRegion = RegionManager.Regions["ToolbarRegion"];
      // Looks the view up by its name so repeated calls never add a second copy.
      if (toolbarRegion.GetView("ConnectToolbarView") == null)
      {
        Logger.Log("ConnectModule - AddToToolbar", Category.Info, Priority.Medium);
        // The view is resolved from the container only when it is actually added.
        toolbarRegion.Add(ServiceLocator.Current.GetInstance<ConnectToolbarView>(),
          "ConnectToolbarView");
      }
    }

    /// <summary>
    /// Visualize the connect view.
    /// Use this in case you want to programmatically use the disconnect button to re-show the connect view.
    /// </summary>
    public void ShowConnectView()
    {
      // Load the connect view to the content area
      IRegion contentRegion = RegionManager.Regions["ContentRegion"];
      // Each view is checked separately, so calling this again adds only what is absent.
      if (contentRegion.GetView("ConnectView") == null)
      {
        Logger.Log("ConnectModule - Load connect view", Category.Info, Priority.Medium);
        contentRegion.Add(ServiceLocator.Current.GetInstance<ConnectView>(),
          "ConnectView");
      }

      // Add the menu bar
      IRegion menuBarRegion = RegionManager.Regions["MenuBarRegion"];
      if (menuBarRegion.GetView("ConnectMenuView") == null)
      {
        Logger.Log("ConnectModule - Add Menu Bar", Category.Info, Priority.Medium);
        menuBarRegion.Add(ServiceLocator.Current.GetInstance<ConnectMenuView>(),
          "ConnectMenuView");
      }
    }

  }
}
