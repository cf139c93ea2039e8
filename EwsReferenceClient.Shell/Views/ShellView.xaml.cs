using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using Client.Infrastructure.Services;
using Client.Shell.ViewModels;

namespace Client.Shell.Views
{
    /// <summary>
    /// The client's window: toolbar, menu bar, navigation bar and content regions, log and status line
    /// </summary>
    [Export]
    public partial class ShellView : Window
    {
        public ShellView()
        {
            InitializeComponent();
        }

        [Import(AllowRecomposition = false)]
        public ShellViewModel ViewModel
        {
            get { return this.DataContext as ShellViewModel; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Executes the global ExitCommand, so every registered exit handler runs as the window
        /// closes. The shell view model's handler, for instance, stops the status manager.
        /// </summary>
        private void ShellView_Closing(object sender, CancelEventArgs e)
        {
            ApplicationCommands.ExitCommand.Execute(null);
        }
    }
}
