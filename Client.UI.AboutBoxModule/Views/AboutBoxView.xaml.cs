/*
 * Code-behind for the about box view, created by MEF with a logger. After construction, MEF sets
 * ViewModel by import, which stores the AboutBoxViewModel as DataContext so the XAML bindings
 * resolve against it. Clicking the address text copies it to the clipboard and confirms with a
 * message box.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Logging;
using Client.UI.AboutBoxModule.ViewModels;

namespace Client.UI.AboutBoxModule.Views
{
    [Export]
    public partial class AboutBoxView : UserControl
    {
        [ImportingConstructor]
        public AboutBoxView(ILoggerFacade logger)
        {
            InitializeComponent();
            logger.Log("AboutBox - View Initialize ", Category.Debug, Priority.Low);
        }

        [Import(AllowRecomposition = false)]
        public AboutBoxViewModel ViewModel
        {
            // Returns null while DataContext holds anything other than an AboutBoxViewModel.
            get { return this.DataContext as AboutBoxViewModel; }

            set { this.DataContext = value; }
        }

        private void txtAddress_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Clipboard.SetText(txtAddress.Text);
            MessageBox.Show("Address has been copied to clipboard.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
