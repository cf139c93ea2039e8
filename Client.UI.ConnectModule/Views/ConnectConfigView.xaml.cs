/*
 * Exported WPF user control whose view model is injected as a property import and kept as its
 * DataContext, so the markup's bindings resolve against it. MEF supplies the logger through the
 * constructor, which loads the markup and then logs once.
 */
#region Header

using System.ComponentModel.Composition;
using System.Windows.Controls;
using Client.UI.ConnectModule.ViewModels;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Prism.Logging;
using System.Windows;

#endregion

namespace Client.UI.ConnectModule.Views
{
  [Export]
  public partial class ConnectConfigView : UserControl
  {
    [Import(AllowRecomposition = false)] // IMPORTANT: AllowRecomposition = false, otherwise a new ViewModel gets created each time the module is initialized.
    public ConnectViewModel ViewModel
    { 
      // Yields null until MEF sets the import, which happens after construction, or if the
      // DataContext holds another type.
      get { return this.DataContext as ConnectViewModel; }
      set { this.DataContext = value; }
    }

    [ImportingConstructor]
    public ConnectConfigView(ILoggerFacade logger)
    {
      InitializeComponent();

      logger.Log("ConnectConfigView - View Initialize", Category.Info, Priority.Medium);
    }
  }
}
