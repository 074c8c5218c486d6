using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace PellaVia.Portable.Serialization
{
    /// <summary>
    /// Reads an object from data contract XML text.
    /// </summary>
    public class SerializationDataContractXml
    {
        /// <summary>
        /// Text that does not parse as a T gives defaultValue.
        /// </summary>
        public T DeserializeOrDefault<T>(string xml, T defaultValue = default(T))
        {
            try
            {
                using (var reader = XmlReader.Create(new StringReader(xml)))
                {
                    return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
                }
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
