/*
 * Turns objects into XML text and back with an XmlSerializer for T; SiemensCM chains the two calls
 * to make a deep copy of a shunt.
 */
using System.IO;
using System.Xml.Serialization;

namespace BelviLix.Plugins.AutoCAD.Utils
{
    /// <summary>
    /// Objects to XML text and back, for the Xrecords.
    /// </summary>
    public static class XmlSerializeUtils
    {
        public static string SerializeObject<T>(T value)
        {
            using (var writer = new StringWriter())
            {
                // The serializer is built for T, the declared type, not the runtime type of value.
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static T DeserializeObject<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                // The result is cast to T.
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
