using System.Runtime.Serialization.Json;

using System.ServiceModel.Channels;
using CommonTypes.DataExchange;

namespace Client.Communication.Rest.Services
{
  /// <summary>
  /// type of Item
  /// at the moment there is no geometric or other item type
  /// </summary>
  public enum ItemType { 
    /// <summary>
    /// First member, so an unset ItemType defaults to this value.
    /// </summary>
    Unkown, 
    Container,
    Value,
    Alarm,
    History
  }
}
