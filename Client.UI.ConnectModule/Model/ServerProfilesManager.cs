/*
 * Keeps server profiles in memory and reads and writes them as a single XML file through
 * XmlSerializer. LoadXML must run first: it remembers the path, creates an empty profile file if
 * none exists, and replaces the in-memory profiles with what it reads. Update and SaveXML then
 * reuse that path. Lookups compare names with case-sensitive equality and act on the first match.
 */
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;

using CommonTypes;

namespace Client.UI.ConnectModule.Model
{
  public class ServerProfilesManager
  {
    //
    // CONSTRUCTORS
    //
    public ServerProfilesManager()
    {}

    public void Clear()
    {
      Profiles.ServerList.Clear();
    }

    public void Update()
    {
      Clear();
      LoadXML(Path);
    }

    //
    // METHODS
    //

    public void LoadXML(string file)
    {
      Clear();
      Path = file; // store the xml path

      // if file is non-existent then create an xml config file with default settings
      if (!File.Exists(file))
      {
        // We create a StreamWriter and open the file.
        using (StreamWriter sw = File.CreateText(Path))
        {
          sw.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?><Profiles xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"></Profiles>");
          sw.Close();
        }
      }

      // Deserialising replaces the whole Profiles object, so unsaved profiles added earlier are
      // lost.
      using (StreamReader sr = File.OpenText(file))
      {
        Profiles = (ServerProfiles)Serializer.Deserialize(sr);
        sr.Close();
      }
    }

    public void SaveXML()
    {
      // CreateText truncates an existing file, so the saved XML fully replaces the old contents.
      StreamWriter sw = File.CreateText(Path);
      Serializer.Serialize(sw, Profiles);
      sw.Close();
    }

    public void AddProfile(ServerProfile server)
    {
      Profiles.ServerList.Add(server);
    }

    /// <summary>
    /// Returns 0 after removing the first profile with that name, or -1 when none matches.
    /// Returning straight after Remove keeps the loop from continuing over the changed collection.
    /// </summary>
    public int RemoveProfile(string name)
    {
      foreach (ServerProfile profile in Profiles.ServerList)
      {
        if (profile.Name.Equals(name))
        {
          Profiles.ServerList.Remove(profile);
          return 0;
        }
      }
      return -1;
    }

    /// <summary>
    /// Returns the first match, or null when no profile has that name.
    /// </summary>
    public ServerProfile GetProfile(string name)
    {
      foreach (ServerProfile profile in Profiles.ServerList)
      {
        if (profile.Name.Equals(name))
        {
          return profile;
        }
      }
      return null;
    }

    public List<string> GetProfileNames()
    {
      List<string> profileNames = new List<string>(); 
      foreach (ServerProfile profile in Profiles.ServerList)
      {
        profileNames.Add(profile.Name);        
      }
      return profileNames;
    }

    public bool ExistsProfile(string name)
    {
      foreach (ServerProfile profile in Profiles.ServerList)
      {
        if (profile.Name.Equals(name))
        {
          return true;
        }
      }
      return false;
    }

    //
    // PROPERTIES
    //
    private readonly XmlSerializer Serializer = new XmlSerializer(typeof(ServerProfiles));
    private ServerProfiles Profiles = new ServerProfiles();
    private string Path = System.String.Empty;

  }
}
