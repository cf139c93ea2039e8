/*
 * Extends the base server record with a close command for each entry, so every list item carries
 * its own close action.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Client.Infrastructure.DataModel;
using Microsoft.Practices.Prism.Commands;

namespace Client.UI.NavigationBarModule.Models
{
    public class ServerInstanceData : ServerInstanceBase
    {
        public DelegateCommand<object> CloseInstanceCommand { get; set; }
    }

}
