/*
 * XML-serializable pair of float statistics. XmlSerializer writes the public properties, so each
 * value appears once as a Correlation or Covariance element under a CorrelationData root.
 */
using System.Xml.Serialization;

namespace PersistenceLayer
{
    [XmlRoot]
    public class CorrelationData
    {
        [XmlIgnore]
        private float correlation;
        [XmlElement]
        public float Correlation
        {
            get { return this.correlation; }
            set { this.correlation = value; }
        }

        [XmlIgnore]
        private float covariance;
        [XmlElement]
        public float Covariance
        {
            get { return this.covariance; }
            set { this.covariance = value; }
        }

    }
}
