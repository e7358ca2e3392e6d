/*
 * Holds a text note and its creation time in UTC, serialized to XML through the public Date and
 * Text properties.
 */
using System;
using System.Xml.Serialization;

namespace PersistenceLayer
{
        [XmlRoot]
        public class Memo
        {
            [XmlIgnore]
            DateTime date;

            [XmlElement]
            public DateTime Date
            {
                get { return date; }
                set { date = value; }
            }

            [XmlIgnore]
            string text;

            [XmlElement]
            public string Text
            {
                get { return text; }
                set { text = value; }
            }

            public Memo(string _text)
            {
                text = _text;
                date = DateTime.UtcNow;
            }

            /// <summary>
            /// Used by XmlSerializer; Date stays at its default and Text stays null until
            /// deserialization fills them.
            /// </summary>
            public Memo()
            {
            }
        }

}
