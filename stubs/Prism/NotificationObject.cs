// Stand-in for Prism 4's Microsoft.Practices.Prism.ViewModel.NotificationObject.
using System.ComponentModel;

namespace Microsoft.Practices.Prism.ViewModel
{
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Unlike Prism's class, there are no RaisePropertyChanged helpers, so nothing here raises
        /// this event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
