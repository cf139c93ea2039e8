/*
 * Code-behind for a MEF-exported menu control: the container injects the view model through the
 * property import, which stores it as DataContext so the XAML bindings resolve against it.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Logging;
using Client.UI.CommonAlarmModule.ViewModels;

namespace Client.UI.CommonAlarmModule.Views
{
    /// <summary>
    /// CommonAlarmMenuView.xaml에 대한 상호 작용 논리
    /// </summary>
    [Export]
    public partial class CommonAlarmMenuView : UserControl
    {
        public CommonAlarmMenuView()
        {
            InitializeComponent();
        }

        [Import(AllowRecomposition = false)]
        public CommonAlarmViewModel ViewModel
        {
            // Yields null if DataContext holds anything other than a CommonAlarmViewModel.
            get { return this.DataContext as CommonAlarmViewModel; }
            set { this.DataContext = value; }
        }
    }
}
