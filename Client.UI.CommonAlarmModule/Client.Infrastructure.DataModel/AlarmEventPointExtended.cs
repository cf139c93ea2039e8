/*
 * Adds a server name and a server reference to an alarm event and raises PropertyChanged only when
 * ServerReference is set; changes to Server reach bindings only through the dependency property
 * system.
 */
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows;

namespace Client.Infrastructure.DataModel
{
  /// <summary>
  /// AlarmEventPointExtended extends a regular AlarmEventPoint in that it adds a serveref
  /// attribute as well as support for INotifyPropertyChanged.
  /// </summary>
  public class AlarmEventPointExtended : AlarmEventPoint, INotifyPropertyChanged
  {
    [XmlIgnore]
    public static readonly DependencyProperty _server = DependencyProperty.Register("Server", typeof(string), typeof(AlarmEventPoint));
    /// <summary>
    /// Registered with AlarmEventPoint as owner, like _server, so these names share that type's
    /// registration space.
    /// </summary>
    [XmlIgnore]
    public static readonly DependencyProperty _comRef = DependencyProperty.Register("ServerRef", typeof(string), typeof(AlarmEventPoint));

    [XmlElement("Server")]
    public string Server
    {
      get { return (string)GetValue(_server); }
      set { SetValue(_server, value); }
    }

    /// <summary>
    /// XmlIgnore keeps the reference out of serialized AlarmEvents documents, so a deserialized
    /// event comes back with it null.
    /// </summary>
    [XmlIgnore]
    public string ServerReference
    {
      get { return (string)GetValue(_comRef); }
      set { SetValue(_comRef, value); OnPropertyChanged("ServerReference"); }
    }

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
