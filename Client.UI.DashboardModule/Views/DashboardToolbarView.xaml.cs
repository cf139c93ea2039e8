/*
 * Toolbar view exported to MEF so DashboardModule can resolve it and add it to ToolbarRegion, with
 * its content defined in the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Commands;

namespace Client.UI.DashboardModule.Views
{
    /// <summary>
    /// Interaction logic for DashboardToolbarView.xaml
    /// </summary>
    [Export]
    public partial class DashboardToolbarView : UserControl
    {      
        public DashboardToolbarView()
        {
            InitializeComponent();
        }

        
    }
}
