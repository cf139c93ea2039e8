/*
 * Holds one alarm type value together with the server it belongs to, notifying bindings when
 * ServerName or Value change.
 */
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows;

namespace Client.Infrastructure.DataModel
{
  public class AlarmType:INotifyPropertyChanged
  {
    #region Member Data
    private string _ServerName;
    private string _ServerRef;
    private string _Value;
    #endregion

    #region Properties
    public string ServerName
    {
      get
      {
        return _ServerName;
      }
      set
      {
        _ServerName = value;
        OnPropertyChanged("ServerName");
      }
    }

    /// <summary>
    /// Unlike the other two properties, setting ServerRef raises no PropertyChanged, so a binding
    /// on it does not refresh when it changes.
    /// </summary>
    public string ServerRef
    {
      get
      {
        return _ServerRef;
      }
      set
      {
        _ServerRef = value;
      }
    }

    public string Value
    {
      get
      {
        return _Value;
      }
      set
      {
        _Value = value;
        OnPropertyChanged("Value");
      }
    }
    #endregion


    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Takes the property name as a plain string, so the name must match the property's spelling
    /// exactly for a binding to refresh.
    /// </summary>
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
