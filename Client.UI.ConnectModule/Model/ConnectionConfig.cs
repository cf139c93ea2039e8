/*
 * Holds a set of connection settings as bindable properties, each of which raises PropertyChanged
 * whenever it is set. The constructor first builds the protocol and message-version dictionaries.
 * It then copies their keys into the observable lists meant for display and finally gives every
 * setting a default. Selections are kept as integers cast from enum members. The timeouts, buffer
 * sizes and polling intervals are all held as text, so turning them into numbers is left to
 * whatever reads this object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.ServiceModel.Channels;

using CommonTypes;
using CommonTypes.DataExchange;

namespace Client.UI.ConnectModule.Model
{
  public class ConnectionConfig : INotifyPropertyChanged
  {
    //
    // METHODS
    //
    public ConnectionConfig()
    {
      // Each key is the label that later appears in ProtocolList. Dictionary.Add throws on a
      // duplicate key, so each label can appear only once.
      AvailableProtocols = new Dictionary<string, ProtocolType>();
      AvailableProtocols.Add("SOAP", ProtocolType.SOAP);
      AvailableProtocols.Add("REST", ProtocolType.REST);

      // The message-version dictionary is only created inside this branch, and the loop that fills
      // MessageVersionList below needs it to be non-null.
      if (AvailableProtocols.ContainsKey("SOAP"))
      {
        AvailableMessageVersion = new Dictionary<string, MessageVersion>();
        AvailableMessageVersion.Add("SOAP 1.1", MessageVersion.Soap11);
        AvailableMessageVersion.Add("SOAP 1.2", MessageVersion.Soap12);
        AvailableMessageVersion.Add("SOAP 1.2 WS-Addressing Aug 2004", MessageVersion.Soap12WSAddressingAugust2004);
        AvailableMessageVersion.Add("SOAP 1.2 WS-Addressing 1.0", MessageVersion.Soap12WSAddressing10);
        AvailableMessageVersion.Add("NONE", MessageVersion.None);
      }

      MessageVersionList = new ObservableCollection<string>();
      MessageVersionList.Clear();
      // Only the labels are copied, not the MessageVersion values, so the list holds one string
      // per dictionary entry in the dictionary's enumeration order.
      foreach (var ver in AvailableMessageVersion)
      {
        MessageVersionList.Add(ver.Key);
      }
      // The selection is an enum member cast to int, not a position looked up in
      // MessageVersionList, and nothing here checks it against the list's length.
      SelectedMessageVersion = (int)MessageVersionType.MESSAGE_SOAP_1_2;

      ProtocolList = new ObservableCollection<string>();
            ProtocolList.Clear();
            foreach (var p in AvailableProtocols)
            {
                ProtocolList.Add(p.Key);
            }
            // The protocol selection works like the message version: an enum member cast to int,
            // with no lookup in ProtocolList.
            SelectedProtocol = (int)ProtocolType.PROT_SOAP;
            IgnoreNamespace = false;
            NoStrictContentProcessing = false;
            NoCookiesAllowed = false;
            // Defaults go through the property setters, so each one raises PropertyChanged, though
            // no handler can be attached yet while the constructor runs.
            RootContainerId = "";
            // Timeouts are stored as strings and never parsed in this class, so an empty or
            // non-numeric value set later is kept without complaint.
            OpenTimeout = "10";
            CloseTimeout = "10";
      SendTimeout = "10";
      ReceiveTimeout = "10";
            // Buffer and message sizes are also text; these are only starting values, and the
            // setters accept any string afterwards.
            MaxBufferPoolSize = "524288";
            MaxBufferSize = "65536";
            MaxReceivedMessageSize = "65536";
            // Polling intervals follow the same pattern: plain strings with defaults of 2 and 5,
            // and no unit is attached to them in this class.
            AlarmEventPollingInterval = "2";
      GetValuesPollingInterval = "5";
      BlockLoadingSize = "10";
    }

    //
    // PROPERTIES
    //
    // A list of available protocols
    public Dictionary<string, ProtocolType> AvailableProtocols { get; private set; }

    // A sub-list of available message versions (only when SOAP protocol was chosen)
    public Dictionary<string, MessageVersion> AvailableMessageVersion { get; private set; }

    // Number of items to be loaded in lazy binding mode
    private string _BlockLoadingSize;
    /// <summary>
    /// Stored as text like the other numeric settings; the constructor's default is "10".
    /// </summary>
    public string BlockLoadingSize
    {
      get
      {
        return _BlockLoadingSize;
      }
      set
      {
        _BlockLoadingSize = value;
        OnPropertyChanged("BlockLoadingSize");
      }
    }

    // A list of available protocols
    private ObservableCollection<string> _ProtocolList;
    public ObservableCollection<string> ProtocolList
    {
      get
      {
        return _ProtocolList;
      }
      set
      {
        _ProtocolList = value;
        OnPropertyChanged("ProtocolList");
      }
    }

    // The message version chosen by the user
    private int _SelectedMessageVersion;
    /// <summary>
    /// The setter raises PropertyChanged on every assignment, even when the new value equals the
    /// old one.
    /// </summary>
    public int SelectedMessageVersion
    {
      get
      {
        return _SelectedMessageVersion;
      }
      set
      {
        _SelectedMessageVersion = value;
        OnPropertyChanged("SelectedMessageVersion");
      }
    }

    // A sub-list of available message versions (only when SOAP protocol was chosen)
    private ObservableCollection<string> _MessageVersionList;
    public ObservableCollection<string> MessageVersionList
    {
      get
      {
        return _MessageVersionList;
      }
      set
      {
        _MessageVersionList = value;
        OnPropertyChanged("MessageVersionList");
      }
    }

    // The protocol chosen by the user
    private int _SelectedProtocol;
    public int SelectedProtocol
    {
      get
      {
        return _SelectedProtocol;
      }
      set
      {
        _SelectedProtocol = value;
        OnPropertyChanged("SelectedProtocol");
      }
    }

    // Preference on ignoring namespaces
    private bool _IgnoreNamespace;
    public bool IgnoreNamespace
    {
      get
      {
        return _IgnoreNamespace;
      }
      set
      {
        _IgnoreNamespace = value;
        OnPropertyChanged("IgnoreNamespace");
      }
    }
        
    // Preference on strict content processing
    private bool _NoStrictContentProcessing;
    public bool NoStrictContentProcessing
    {
      get
      {
        return _NoStrictContentProcessing;
      }
      set
      {
        _NoStrictContentProcessing = value;
        OnPropertyChanged("NoStrictContentProcessing");
      }
    }

    // Preference on accepting cookies
    private bool _NoCookiesAllowed;
    public bool NoCookiesAllowed
    {
      get
      {
        return _NoCookiesAllowed;
      }
      set
      {
        _NoCookiesAllowed = value;
        OnPropertyChanged("NoCookiesAllowed");
      }
    }

    // RootContainerId
    private string _RootContainerId;
    public string RootContainerId
    {
      get
      {
        return _RootContainerId;
      }
      set
      {
        _RootContainerId = value;
        OnPropertyChanged("RootContainerId");
      }
    }

    // Open Timeout
    private string _OpenTimeout;
    public string OpenTimeout
    {
      get
      {
        return _OpenTimeout;
      }
      set
      {
        _OpenTimeout = value;
        OnPropertyChanged("OpenTimeout");
      }
    }

    // Close Timeout
    private string _CloseTimeout;
    public string CloseTimeout
    {
      get
      {
        return _CloseTimeout;
      }
      set
      {
        _CloseTimeout = value;
        OnPropertyChanged("CloseTimeout");
      }
    }

    // Send Timeout
    private string _SendTimeout;
    public string SendTimeout
    {
      get
      {
        return _SendTimeout;
      }
      set
      {
        _SendTimeout = value;
        OnPropertyChanged("SendTimeout");
      }
    }

    // Receive Timeout
    private string _ReceiveTimeout;
    public string ReceiveTimeout
    {
      get
      {
        return _ReceiveTimeout;
      }
      set
      {
        _ReceiveTimeout = value;
        OnPropertyChanged("ReceiveTimeout");
      }
    }

    // Max Buffer Pool Size
    private string _MaxBufferPoolSize;
    public string MaxBufferPoolSize
    {
      get
      {
        return _MaxBufferPoolSize;
      }
      set
      {
        _MaxBufferPoolSize = value;
        OnPropertyChanged("MaxBufferPoolSize");
      }
    }

    // Max Buffer Size
    private string _MaxBufferSize;
    public string MaxBufferSize
    {
      get
      {
        return _MaxBufferSize;
      }
      set
      {
        _MaxBufferSize = value;
        OnPropertyChanged("MaxBufferSize");
      }
    }

    // Max Received Message Size
    private string _MaxReceivedMessageSize;
    public string MaxReceivedMessageSize
    {
      get
      {
        return _MaxReceivedMessageSize;
      }
      set
      {
        _MaxReceivedMessageSize = value;
        OnPropertyChanged("MaxReceivedMessageSize");
      }
    }

    // AE polling interval
    private string _AlarmEventPollingInterval;
    public string AlarmEventPollingInterval
    {
      get
      {
        return _AlarmEventPollingInterval;
      }
      set
      {
        _AlarmEventPollingInterval = value;
        OnPropertyChanged("AlarmEventPollingInterval");
      }
    }

    // GetValues polling interval
    private string _GetValuesPollingInterval;
    public string GetValuesPollingInterval
    {
      get
      {
        return _GetValuesPollingInterval;
      }
      set
      {
        _GetValuesPollingInterval = value;
        OnPropertyChanged("GetValuesPollingInterval");
      }
    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Sends the property name to any attached handlers and does nothing when none are attached.
    /// The name must match the property name exactly for bindings to react.
    /// </summary>
    protected internal void OnPropertyChanged(string propName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propName));
    }

    #endregion

  }
}
