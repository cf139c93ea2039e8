#region Header

using System.ComponentModel.Composition;
using System.Windows.Controls;
using Client.UI.ConnectModule.ViewModels;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Prism.Logging;
using System.Windows;
using Client.Infrastructure.Navigation;
using Microsoft.Practices.Prism.Events;

#endregion

namespace Client.UI.ConnectModule.Views
{
  [Export]
  public partial class ConnectView : UserControl
  {
    [Import(AllowRecomposition = false)] // IMPORTANT: AllowRecomposition = false, otherwise a new ViewModel gets created each time the module is initialized.
    public ConnectViewModel ViewModel
    { 
      get { return this.DataContext as ConnectViewModel; }
      set { this.DataContext = value; }
    }

    [ImportingConstructor]
    public ConnectView(ILoggerFacade logger)
    {
      InitializeComponent();

      logger.Log("ConnectView - View Initialize", Category.Info, Priority.Medium);
    }

    private void ProfileChanged(object sender, SelectionChangedEventArgs e)
    {
      ViewModel.ProfileChangedCommand.Execute(new object());
    }
  }
}
