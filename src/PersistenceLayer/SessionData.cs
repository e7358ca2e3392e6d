/*
 * XML-serializable holder for four integer arrays of attention and meditation statistics. The
 * properties are plain get and set, with no checks on array length or content.
 */
using System.Xml.Serialization;

namespace PersistenceLayer
{
    [XmlRoot]
    public class SessionData
    {
        [XmlIgnore]
        private int[] attentionHistogram;
        /// <summary>
        /// XmlElement on an array makes XmlSerializer write each value as its own repeated element
        /// with no wrapping element; for example, three values give three AttentionHistogram
        /// elements. A null array writes nothing.
        /// </summary>
        [XmlElement]
        public int[] AttentionHistogram
        {
            get { return this.attentionHistogram; }
            set { this.attentionHistogram = value; }
        }


        [XmlIgnore]
        private int[] attentionQuartile;
        [XmlElement]
        public int[] AttentionQuartile
        {
            get { return this.attentionQuartile; }
            set { this.attentionQuartile = value; }
        }

        [XmlIgnore]
        private int[] meditationHistogram;
        [XmlElement]
        public int[] MeditationHistogram
        {
            get { return this.meditationHistogram; }
            set { this.meditationHistogram = value; }
        }

        [XmlIgnore]
        private int[] meditationQuartile;
        [XmlElement]
        public int[] MeditationQuartile
        {
            get { return this.meditationQuartile; }
            set { this.meditationQuartile = value; }
        }

    }
}
