/*
 * Holds three text descriptions of a server (business, location and contact) as bindable
 * properties that start as empty strings and raise PropertyChanged on every set.
 */
using System.ComponentModel;

namespace Client.UI.ConnectModule.Model
{
  public class ServerInfo : INotifyPropertyChanged
  {
    //
    // METHODS
    //

    public ServerInfo()
    {
      // Empty strings keep bound fields blank instead of null.
      Business = "";
      Location = "";
      Contact = "";
    }

    //
    // PROPERTIES
    //
    private string _Business;
    public string Business
    {
      get
      {
        return _Business;
      }
      set
      {
        _Business = value;
        OnPropertyChanged("Business");
      }
    }
    private string _Location;
    public string Location
    {
      get
      {
        return _Location;
      }
      set
      {
        _Location = value;
        OnPropertyChanged("Location");
      }
    }

    private string _Contact;
    public string Contact
    {
      get
      {
        return _Contact;
      }
      set
      {
        _Contact = value;
        OnPropertyChanged("Contact");
      }
    }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sends the property name to handlers; does nothing when none are attached.
        /// </summary>
        protected internal void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        #endregion

    }
}
