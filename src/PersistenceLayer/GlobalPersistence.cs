/*
 * Holds one recorded session's duration, start time, id, attention and meditation statistics and
 * correlation for XML serialization. The TimeSpan and DateTime values are written through string
 * proxy properties so the stored text is standard XML. The duration is kept in ISO 8601 form and
 * the start time is converted to UTC.
 */
using System;
using System.Xml.Serialization;

namespace PersistenceLayer
{
    [XmlRoot]
    public class GlobalPersistence
    {
        [XmlIgnoreAttribute]
        private TimeSpan sessionLength;
        [XmlIgnoreAttribute]
        private DateTime sessionStart;
        [XmlIgnoreAttribute]
        private Guid id;
        [XmlIgnoreAttribute]
        private StatisticalData meditationData;
        [XmlIgnoreAttribute]
        private StatisticalData attentionData;
        [XmlIgnoreAttribute]
        private CorrelationData correlation;

        /// <summary>
        /// Excluded so the serializer writes the duration only once, through XmlSessionLength.
        /// </summary>
        [XmlIgnore]
        public TimeSpan SessionLength
        {
            get { return sessionLength; }
            set { sessionLength = value; }
        }
        /// <summary>
        /// XmlConvert writes a TimeSpan as an xs:duration string, for example five minutes as PT5M,
        /// and parses the same form back.
        /// </summary>
        [XmlElement("SessionLength", DataType = "duration")]
        public string XmlSessionLength
        {
            get { return System.Xml.XmlConvert.ToString(sessionLength); }
            set { sessionLength = System.Xml.XmlConvert.ToTimeSpan(value); }
        }

        [XmlIgnore]
        public DateTime SessionStart
        {
            get { return sessionStart; }
            set { sessionStart = value; }
        }
        [XmlElement("SessionStart")]
        public string XmlSessionStart
        {
            // Local times are converted to UTC on write and read back as UTC. JournalAchievements
            // therefore calls ToLocalTime before grouping sessions by date.
            get { return System.Xml.XmlConvert.ToString(sessionStart, System.Xml.XmlDateTimeSerializationMode.Utc); }
            set { sessionStart = System.Xml.XmlConvert.ToDateTime(value, System.Xml.XmlDateTimeSerializationMode.Utc); }
        }

        [XmlElement]
        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }
        [XmlElement]
        public StatisticalData AttentionData
        {
            get { return attentionData; }
            set { attentionData = value; }
        }
        [XmlElement]
        public StatisticalData MeditationData
        {
            get { return meditationData; }
            set { meditationData = value; }
        }

        [XmlElement]
        public CorrelationData Correlation
        {
            get { return correlation; }
            set { correlation = value; }
        }
    }
}
