/*
 * Central state for the alarm view: the alarm events, the known servers with their alarm types,
 * the alarm type list, the current selections and a string-keyed index of events. Replacing a
 * collection or selection through its property raises PropertyChanged so bindings rebind, while
 * changes inside a collection are reported by ObservableCollection itself. Nothing here keeps
 * AlarmDataIndex and AlarmDataList in step, so callers that add or remove events must update both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Client.Infrastructure.DataModel;
using System.Linq;

namespace Client.UI.CommonAlarmModule.Model
{
  public class CommonAlarmManager : INotifyPropertyChanged
  {
    #region Member Data
    private ObservableCollection<AlarmEventPointExtended> _AlarmDataList = new ObservableCollection<AlarmEventPointExtended>();
    private ObservableCollection<ServerDataTypes> _ServerList = new ObservableCollection<ServerDataTypes>();
    private ObservableCollection<AlarmType> _AlarmTypesList = new ObservableCollection<AlarmType>();
    private AlarmEventPointExtended _SelectedAlarmData = null;
    private AlarmType _SelectedAlarmType = null;
    private Dictionary<String, AlarmEventPointExtended> _AlarmDataIndex = new Dictionary<String, AlarmEventPointExtended>(100);
    #endregion



    #region Properties
    public ObservableCollection<ServerDataTypes> ServerList
    {
      get
      {
        return _ServerList;
      }
      set
      {
        _ServerList = value;
        OnPropertyChanged("ServerList");
      }
    }

    public ObservableCollection<AlarmEventPointExtended> AlarmDataList
    {
      get
      {
        return _AlarmDataList;
      }
      set
      {
        _AlarmDataList = value;
        OnPropertyChanged("AlarmDataList");
      }
    }

    public AlarmEventPointExtended SelectedAlarmData
    {
      get
      {
        return _SelectedAlarmData;
      }
      set
      {
        _SelectedAlarmData = value;
        OnPropertyChanged("SelectedAlarmData");
      }
    }

    public ObservableCollection<AlarmType> AlarmTypesList
    {
      get
      {
        return _AlarmTypesList;
      }
      set
      {
        _AlarmTypesList = value;
        OnPropertyChanged("AlarmTypesList");
      }
    }

    public AlarmType SelectedAlarmType
    {
      get
      {
        return _SelectedAlarmType;
      }
      set
      {
        _SelectedAlarmType = value;
        OnPropertyChanged("SelectedAlarmType");
      }
    }
    
    public Dictionary<string, AlarmEventPointExtended> AlarmDataIndex
    {
      get { return this._AlarmDataIndex; }
      // The only setter here that raises no PropertyChanged.
      set { this._AlarmDataIndex = value; }
    }
    #endregion

    #region Helper Methods    
    public List<AlarmEventPointExtended> ConvertAlarmDataToList()
    {
      // Returns a new List holding the current items, so later changes to AlarmDataList do not
      // alter it, though the event objects themselves are shared.
      return _AlarmDataList.ToList<AlarmEventPointExtended>();
    }

    /// <summary>
    /// Scans ServerList in order and returns true at the first server whose ServerRef equals
    /// serverID and whose Types contains alarmType, both compared case-sensitively; for server S1
    /// with types [Fire], (S1, Fire) gives true and (S1, fire) gives false. Each listed server
    /// needs a non-null ServerRef, since Equals is called on it.
    /// </summary>
    public bool AlarmTypeExists(string serverID, string alarmType)
    {
      foreach ( ServerDataTypes server in ServerList)
      {
        if (server.ServerRef.Equals(serverID) && server.Types.Contains(alarmType))
        {
          return true;
        }
      }

      return false;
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
