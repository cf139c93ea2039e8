/*
 * Code-behind for the toolbar view exported to MEF, which AboutBoxModule resolves and adds to the
 * toolbar region.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Logging;

namespace Client.UI.AboutBoxModule.Views
{
    [Export]
    public partial class AboutBoxToolbarView : UserControl
    {
        public AboutBoxToolbarView()
        {
            InitializeComponent();
        }
    }
}
