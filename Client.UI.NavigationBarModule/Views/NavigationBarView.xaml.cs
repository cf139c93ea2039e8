/*
 * Code-behind for the navigation bar view. MEF injects the view model, which is stored as the
 * DataContext, and a focus handler opens the server whose list item received focus.
 */
using System.Windows.Controls;
using Client.UI.NavigationBarModule.ViewModels;
using System.ComponentModel.Composition;
using System.Windows;
using Client.UI.NavigationBarModule.Models;
using Microsoft.Practices.Prism;
using Client.Infrastructure.DataModel;

namespace Client.UI.NavigationBarModule.Views
{
    [Export]
    public partial class NavigationBarView : UserControl
    {
        [Import(AllowRecomposition = false)]
        public NavigationBarViewModel ViewModel
        {
            get { return this.DataContext as NavigationBarViewModel; }
            set { this.DataContext = value; }
        }

        public NavigationBarView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A focus source that is not a ListBoxItem holding a ServerInstanceData makes a cast
        /// throw. The catch swallows that, so such focus changes do nothing.
        /// </summary>
        private void NavigationBarContent_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                ListBoxItem viewItem = (ListBoxItem)e.OriginalSource;
                ServerInstanceData server = (ServerInstanceData)viewItem.Content;
                if (server != null) this.ViewModel.OpenServerInstanceView(server);
            }
            catch
            {
            }
        }
    }
}
