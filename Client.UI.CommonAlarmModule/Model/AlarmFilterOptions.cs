/*
 * Holds the lower and upper priority bounds for alarm filtering, raising PropertyChanged on each
 * change so bound inputs stay in sync.
 */
using System.ComponentModel;

namespace Client.UI.CommonAlarmModule.Model
{
  public class AlarmFilterOptions:INotifyPropertyChanged
  {

    #region Member Data
    /// <summary>
    /// Kept as text, so any numeric meaning is left to the code that reads them.
    /// </summary>
    private string _PriorityFrom;    
    private string _PriorityTo;    
    #endregion

    #region Properties
    public string PriorityFrom
    {
      get
      {
        return _PriorityFrom;
      }
      set
      {
        _PriorityFrom = value;
        OnPropertyChanged("PriorityFrom");
      }
    }

    public string PriorityTo
    {
      get
      {
        return _PriorityTo;
      }
      set
      {
        _PriorityTo = value;
        OnPropertyChanged("PriorityTo");
      }
    }
    #endregion

    #region Constructor
    public AlarmFilterOptions()
    {
      // Start with the range 0 to 1000; these assignments raise PropertyChanged, but no handler
      // can be attached yet inside the constructor.
      PriorityFrom = "0";
      PriorityTo = "1000";
    }
    #endregion

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    protected internal void OnPropertyChanged(string propName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propName));
      }
    }
    #endregion
  }
}
