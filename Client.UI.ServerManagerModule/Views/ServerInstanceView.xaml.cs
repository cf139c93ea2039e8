/*
 * View that region navigation reaches by its export name. MEF sets the imported view model as the
 * DataContext, so the XAML binds to ServerInstanceViewModel.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Client.UI.ServerManagerModule.ViewModels;

namespace Client.UI.ServerManagerModule.Views
{
    /// <summary>
    /// The view the navigation bar navigates to, as "ServerInstanceView?ServerID=..."
    /// </summary>
    [Export("ServerInstanceView")]
    public partial class ServerInstanceView : UserControl
    {
        public ServerInstanceView()
        {
            InitializeComponent();
        }

        [Import(AllowRecomposition = false)]
        public ServerInstanceViewModel ViewModel
        {
            // Null while the DataContext holds no ServerInstanceViewModel.
            get { return this.DataContext as ServerInstanceViewModel; }
            set { this.DataContext = value; }
        }
    }
}
