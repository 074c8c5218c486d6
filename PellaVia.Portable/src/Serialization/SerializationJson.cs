using Newtonsoft.Json;

namespace PellaVia.Portable.Serialization
{
    /// <summary>
    /// Turns an object into JSON text with Json.NET's default settings.
    /// </summary>
    public class SerializationJson
    {
        public string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
