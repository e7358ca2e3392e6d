/*
 * Round-trips an object through an XML string with XmlSerializer, building a new serializer per
 * call. Serialize uses the value's runtime type, so a derived object writes its own members and a
 * null value throws at GetType. Deserialize casts the result to T.
 */
using System.IO;
using System.Xml.Serialization;

namespace Alchemy.Helpers
{
    public static class SerializationHelper
    {
        public static string Serialize(object value)
        {
            using (StringWriter writer = new StringWriter())
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static T Deserialize<T>(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
