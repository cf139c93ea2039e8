/*
 * Prism module, found through its MEF export, that on initialization puts the alarm toolbar view
 * into the shell's toolbar region. The logger and region manager come from the container through
 * the importing constructor.
 */
using System.ComponentModel.Composition;

using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

using Client.UI.CommonAlarmModule.Views;

namespace Client.UI.CommonAlarmModule
{
  [ModuleExport(typeof(CommonAlarmModule))]
  public class CommonAlarmModule : IModule
  {
    ILoggerFacade Logger;
    IRegionManager RegionManager;

    [ImportingConstructor]
    public CommonAlarmModule(ILoggerFacade logger, IRegionManager regionManager)
    {
      Logger = logger;
      RegionManager = regionManager;
    }

    public void Initialize()
    {      
      Logger.Log("CommonAlarmModule - Initialize", Category.Info, Priority.Medium);
      AddToolbarEntry();
    }

    private void AddToolbarEntry()
    {
      IRegion region = RegionManager.Regions["ToolbarRegion"];
      // Looking the view up by name first keeps a repeated Initialize from adding a second toolbar
      // entry; the name passed to Add below must match this one.
      object view = region.GetView("CommonAlarmToolbarView");
      if (view == null)
      {
        Logger.Log("CommonAlarmModule - AddToToolbar", Category.Info, Priority.Medium);
        region.Add(ServiceLocator.Current.GetInstance<CommonAlarmToolbarView>(), "CommonAlarmToolbarView");
      }
    }
  }
}
