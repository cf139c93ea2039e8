/*
 * Groups a profile name with its ConnectionConfig and ConnectionDetails into one plain object.
 */
using Client.UI.ConnectModule.Model;

namespace Client.UI.ConnectModule.Models
{
  public class DoConnectParameters 
  {
    public string ProfileName;

    public ConnectionConfig Config;

    public ConnectionDetails Details;
  }
}
