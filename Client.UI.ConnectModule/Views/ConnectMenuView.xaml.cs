/*
 * Exported WPF user control that loads its markup and takes the shared connect view model as its
 * DataContext through a property import.
 */
using Microsoft.Practices.Prism.Regions;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows;
using SE_UIControls;
using Client.UI.ConnectModule.ViewModels;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.ViewModel;

namespace Client.UI.ConnectModule.Views
{
  [Export]
  public partial class ConnectMenuView : UserControl
  {
    public ConnectMenuView()
    {
      InitializeComponent();
    }

    [Import(AllowRecomposition = false)]
    public ConnectViewModel ViewModel
    {
      // Reads back through DataContext, so this is null during the constructor, before MEF fills
      // the import.
      get { return this.DataContext as ConnectViewModel; }
      set { this.DataContext = value; }
    }
  }
}
