/*
 * Describes one server and the alarm types it offers; the constructor starts it inactive with an
 * empty Types list, so Types is non-null for AlarmTypeExists unless replaced.
 */
using System;
using System.Collections.Generic;

namespace Client.UI.CommonAlarmModule.Model
{
  public class ServerDataTypes
  {
    #region Properties
    public String Name { get; set; }
    public String ServerRef { get; set; }
    public String Endpoint { get; set; }
    public bool SupportsAlarmServices { get; set; }
    public bool IsActive { get; set; }
    public List<String> Types { get; set; }
    public String LastUpdate { get; set; }
    #endregion

    #region Constructor
    public ServerDataTypes()
    {
      IsActive = false;
      Types = new List<string>();
    }
    #endregion
  }
}
