/*
 * XML root for a list of extended alarm events, each written as an AlarmEvent element directly
 * under AlarmEvents.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Client.Infrastructure.DataModel
{
  [XmlRoot("AlarmEvents")]
  public class AlarmEventPoints
  {
    [XmlElement("AlarmEvent")]
    public List<AlarmEventPointExtended> alarmsList = new List<AlarmEventPointExtended>();

  }
}
