/*
 * Holds what is needed to reach one server: the endpoint, user name, password, chosen profile and
 * chosen authentication scheme. The constructor maps display labels to System.Net authentication
 * schemes, copies those labels into AuthenticationList for binding, selects a default and blanks
 * the text fields. Every property setter raises PropertyChanged unconditionally. ProfileList
 * starts empty, so filling it is left to other code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Net;
using CommonTypes;

namespace Client.UI.ConnectModule.Model
{
  public class ConnectionDetails : INotifyPropertyChanged
  {
        //
        // METHODS
        //

        public ConnectionDetails()
        {
            // The list starts empty, and SelectedProfile stays at 0 and SelectedProfileName at
            // null until something else sets them.
            ProfileList = new ObservableCollection<string>();
            // The lists of authentication modes
            AuthenticationSchemes = new Dictionary<string, AuthenticationSchemes>();
            // The field has the same name as the System.Net enum, so the enum values are written
            // with the full namespace to keep the reference unambiguous.
            AuthenticationSchemes.Add("Anonymous", System.Net.AuthenticationSchemes.Anonymous);
            AuthenticationSchemes.Add("HTTP Auth Basic", System.Net.AuthenticationSchemes.Basic);
            AuthenticationSchemes.Add("HTTP Auth Digest", System.Net.AuthenticationSchemes.Digest);
            // now create the list of authentication to be parsed through the UI layer (xaml)
            AuthenticationList = new ObservableCollection<string>();
            // One label per scheme is copied, in dictionary enumeration order; the scheme values
            // themselves stay only in the dictionary.
            foreach (KeyValuePair<string, AuthenticationSchemes> authScheme in AuthenticationSchemes)
            {
                AuthenticationList.Add(authScheme.Key);
            }
            // The selection is an AuthType member cast to int, not a position computed from
            // AuthenticationList.
            SelectedAuthentication = (int)AuthType.AUTH_NONE;

            // Empty strings rather than null, so bound text fields start blank and string calls on
            // these values do not meet null.
            Endpoint = "";
            Username = "";
            Password = "";
        }

        //
        // PROPERTIES
        //
        // The list of profiles (in the XML files) passed via the UI layer
        private ObservableCollection<string> _ProfileList;
        public ObservableCollection<string> ProfileList
        {
            get
            {
                return _ProfileList;
            }
            set
            {
                _ProfileList = value;
                OnPropertyChanged("ProfileList");
            }
        }

        // The selected profile configuration
        private int _SelectedProfile;
        public int SelectedProfile
        {
            get
            {
                return _SelectedProfile;
            }
            set
            {
                _SelectedProfile = value;
                OnPropertyChanged("SelectedProfile");
            }
        }

        // Selected profile name
        private string _SelectedProfileName;
        public string SelectedProfileName
        {
            get
            {
                return _SelectedProfileName;
            }
            set
            {
                _SelectedProfileName = value;
                OnPropertyChanged("SelectedProfileName");
            }
        }
    
        // The server endpoint
        private string _Endpoint;
        public string Endpoint
        {
            get
            {
                return _Endpoint;
            }
            set
            {
                _Endpoint = value;
                OnPropertyChanged("Endpoint");
            }
        }

        // The user password
        private string _Password;
        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
              _Password = value;
              OnPropertyChanged("Password");
            }
        }

        // The user name
        private string _Username;
        public string Username
        {
            get
            {
                return _Username;
            }
            set
            {
                _Username = value;
                OnPropertyChanged("Username");
            }
        }


        // The list of available autheication methods
        public readonly Dictionary<string, AuthenticationSchemes> AuthenticationSchemes;

        // The sub-list of available authentication methods
        private ObservableCollection<string> _AuthenticationList;
        public ObservableCollection<string> AuthenticationList
        {
            get
            {
                return _AuthenticationList;
            }
            set
            {
                _AuthenticationList = value;
                OnPropertyChanged("AuthenticationList");
            }
        }

        // Index of the selected authentication from the sub-lit
        private int _SelectedAuthentication;
        /// <summary>
        /// Every assignment raises PropertyChanged, whether or not the value changed.
        /// </summary>
        public int SelectedAuthentication
        {
            get
            {
                return _SelectedAuthentication;
            }
            set
            {
              _SelectedAuthentication = value;
              OnPropertyChanged("SelectedAuthentication");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies handlers with the property name; with no handler attached it does nothing.
        /// </summary>
        protected internal void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        #endregion

    }
}
