using System;
using Newtonsoft.Json;

namespace CommonFunctions.Serialisation
{
    public static class SerializationContext
    {
        /// <summary>An object of the given type read from JSON; members the JSON leaves out keep their defaults.</summary>
        public static object Deserialize(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type);
        }
    }
}
