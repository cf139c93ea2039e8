/*
 * Code-behind for a MEF-exported toolbar control that only loads its XAML; it imports no view
 * model, so no DataContext is set here.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Microsoft.Practices.Prism.Logging;
using Client.UI.CommonAlarmModule.ViewModels;
using SE_UIControls;

namespace Client.UI.CommonAlarmModule.Views
{
    /// <summary>
    /// CommonAlarmToolbarView.xaml에 대한 상호 작용 논리
    /// </summary>
    [Export]
    public partial class CommonAlarmToolbarView : UserControl
    {
        public CommonAlarmToolbarView()
        {
            InitializeComponent();
        }
    }
}
