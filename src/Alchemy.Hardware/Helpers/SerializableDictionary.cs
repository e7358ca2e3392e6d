/*
 * Implements IXmlSerializable so that XmlSerializer can handle a Dictionary subclass, which it
 * cannot serialize on its own. WriteXml and ReadXml mirror each other's element layout. They share
 * two static serializers, created once for each closed generic type.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Alchemy.Silverlight.Helpers
{
    /// <summary>
    /// A dictionary that XmlSerializer can write and read: each pair is an Item element holding a
    /// Key and a Value element.
    /// </summary>
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        /// <summary>
        /// XmlRootAttribute renames each serializer's root element to Key or Value, whatever TKey
        /// and TValue are. That fixed naming is what lets ReadXml expect the same layout back.
        /// </summary>
        private static readonly XmlSerializer keySerializer = new XmlSerializer(typeof(TKey), new XmlRootAttribute("Key"));
        private static readonly XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue), new XmlRootAttribute("Value"));

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // IsEmptyElement must be read before ReadStartElement moves past the tag. A
            // self-closed wrapper has no end tag, so returning early keeps the final
            // ReadEndElement from throwing.
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
                return;
            // The loop stops at the first node that is not an element, which is the wrapper's end
            // tag. The indexer is used rather than Add, so a repeated key keeps its last value
            // instead of throwing.
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                reader.ReadStartElement("Item");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                this[key] = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            // The wrapper element is already open when this is called, so only the Item children
            // are written here.
            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                writer.WriteStartElement("Item");
                keySerializer.Serialize(writer, pair.Key);
                valueSerializer.Serialize(writer, pair.Value);
                writer.WriteEndElement();
            }
        }
    }
}
