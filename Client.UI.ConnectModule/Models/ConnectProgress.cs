/*
 * Holds a connection progress value and the visibility of its indicator as bindable properties,
 * starting hidden at 0.0.
 */
using System.ComponentModel;
using System.Windows;

namespace Client.UI.ConnectModule.Models
{
  public class ConnectProgress : INotifyPropertyChanged
  {
    //
    // METHODS
    //
    public ConnectProgress()
    {
      ProgressVisibility = Visibility.Hidden;
      CurrentProgress = 0.0;
    }

    // 
    // PROPERTIES
    //
    
    // current connection progress
    private double _CurrentProgress;
    public double CurrentProgress
    {
      get
      {
        return _CurrentProgress;
      }
      set
      {
        // Notifies only on a real change, so assigning the same progress again does not refresh
        // bindings.
        if (_CurrentProgress != value)
        {
          _CurrentProgress = value;
          OnPropertyChanged("CurrentProgress");
        }
      }
    }

    // progress visibility
    private Visibility _ProgressVisibility;
    public Visibility ProgressVisibility
    {
      get
      {
        return _ProgressVisibility;
      }
      set
      {
        // Uses the same change check as CurrentProgress; the constructor's Hidden differs from the
        // Visibility default of Visible, so that first assignment really changes the value.
        if (_ProgressVisibility != value)
        {
          _ProgressVisibility = value;
          OnPropertyChanged("ProgressVisibility");
        }
      }
    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    protected internal void OnPropertyChanged(string propName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propName));
    }

    #endregion
  }
}
