/*
 * Exported WPF connect form that keeps its password box and the view model's ConnectData.Password
 * equal in both directions and forwards profile selection changes to a view model command. MEF
 * sets the imported view model after construction, so the constructor waits for DataContextChanged
 * to subscribe to ConnectData. Edits in the box are pushed to the model, and model changes are
 * queued back onto the UI thread. Equality checks on each side stop the two handlers from feeding
 * each other.
 */
#region Header

using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Client.UI.ConnectModule.ViewModels;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Prism.Logging;
using System.Windows;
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
      // ViewModel and its ConnectData must be non-null when the DataContext changes, or this
      // throws.
      DataContextChanged += (s, e) => ViewModel.ConnectData.PropertyChanged += ConnectDataChanged;

      logger.Log("ConnectView - View Initialize", Category.Info, Priority.Medium);
    }

    // The password box has no bindable password: keep it and the view model's in step both ways
    private void PasswordChanged(object sender, RoutedEventArgs e)
    {
      // Without this check, setting Password raises PropertyChanged, which would queue a write of
      // the same value back into the box.
      if (ViewModel.ConnectData.Password != txtPassword.Password)
        ViewModel.ConnectData.Password = txtPassword.Password;
    }

    private void ConnectDataChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "Password")
        Dispatcher.BeginInvoke(new Action(() =>
        {
          if (txtPassword.Password != ViewModel.ConnectData.Password)
            txtPassword.Password = ViewModel.ConnectData.Password ?? "";
        }));
    }

    private void ProfileChanged(object sender, SelectionChangedEventArgs e)
    {
      // The selection itself is not passed on; the command receives a throwaway object.
      ViewModel.ProfileChangedCommand.Execute(new object());
    }
  }
}
