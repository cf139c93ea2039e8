/*
 * Represents one alarm event whose values live in WPF dependency properties, so UI bindings see
 * changes, while each CLR wrapper carries an XmlElement name so XmlSerializer reads and writes the
 * same values. Every wrapper casts GetValue on its static registered field and passes writes to
 * SetValue, so the registered field is the only storage. Because the type derives from
 * DependencyObject, an instance is tied to the thread that created it and must be read and written
 * there.
 */
using System;
using System.Xml.Serialization;
using System.Windows;

namespace Client.Infrastructure.DataModel
{
  public class AlarmEventPoint : DependencyObject
  {
    /// <summary>
    /// Registered without metadata, so the string properties start as null and the two
    /// DateTimeOffset properties start as default(DateTimeOffset); each registered name must stay
    /// unique for this owner type, including the names the extended class registers against it.
    /// </summary>
    [XmlIgnore]
    public static readonly DependencyProperty _eventID = DependencyProperty.Register("EventID", typeof(string), typeof(AlarmEventPoint));
    [XmlIgnore]
    public static readonly DependencyProperty _sourceId = DependencyProperty.Register("SourceID", typeof(string), typeof(AlarmEventPoint));
    [XmlIgnore]
    public static readonly DependencyProperty _sourceName = DependencyProperty.Register("SourceName", typeof(string), typeof(AlarmEventPoint));
    [XmlIgnore]
    public static readonly DependencyProperty _occurrence = DependencyProperty.Register("Occurrence", typeof(DateTimeOffset), typeof(AlarmEventPoint));
    [XmlIgnore]
    public static readonly DependencyProperty _transition = DependencyProperty.Register("Transition", typeof(DateTimeOffset), typeof(AlarmEventPoint));
    [XmlIgnore]
    public static readonly DependencyProperty _priority = DependencyProperty.Register("Priority", typeof(string), typeof(AlarmEventPoint));
    [XmlIgnore]
    public static readonly DependencyProperty _state = DependencyProperty.Register("State", typeof(string), typeof(AlarmEventPoint));
    [XmlIgnore]
    public static readonly DependencyProperty _type = DependencyProperty.Register("Type", typeof(string), typeof(AlarmEventPoint));
    [XmlIgnore]
    public static readonly DependencyProperty _message = DependencyProperty.Register("Message", typeof(string), typeof(AlarmEventPoint));      

    /// <summary>
    /// XmlSerializer works through these element names on the wrappers; the static fields above
    /// take no part in serialization.
    /// </summary>
    [XmlElement("EventID")]
    public string EventID
    {
      get { return (string)GetValue(_eventID); }
      set { SetValue(_eventID, value); }
    }

    [XmlElement("SourceID")]
    public string SourceID
    {
      get { return (string)GetValue(_sourceId); }
      set { SetValue(_sourceId, value); }
    }

    [XmlElement("SourceName")]
    public string SourceName
    {
      get { return (string)GetValue(_sourceName); }
      set { SetValue(_sourceName, value); }
    }

    [XmlElement("Occurrence")]
    public DateTimeOffset Occurrence
    {
      // The cast cannot fail on an unset value, because a value-type dependency property reports
      // its type's default when nothing has been set.
      get { return (DateTimeOffset)GetValue(_occurrence); }
      set { SetValue(_occurrence, value); }
    }

    [XmlElement("Transition")]
    public DateTimeOffset Transition
    {
      get { return (DateTimeOffset)GetValue(_transition); }
      set { SetValue(_transition, value); }
    }

    [XmlElement("Priority")]
    public string Priority
    {
      get { return (string)GetValue(_priority); }
      set { SetValue(_priority, value); }
    }

    [XmlElement("State")]
    public string State
    {
      get { return (string)GetValue(_state); }
      set { SetValue(_state, value); }
    }

    [XmlElement("Type")]
    public string Type
    {
      get { return (string)GetValue(_type); }
      set { 
          SetValue(_type, value); 
      }
    }

    [XmlElement("Message")]
    public string Message
    {
      get { return (string)GetValue(_message); }
      set { SetValue(_message, value); }
    }
  }
}
