/*
 * An XML-serializable record of five summary statistics for a user's data. XmlSerializer writes
 * each public property as an element named after it and sets the properties again when it reads
 * the record back.
 */
using Alchemy.Hardware.Neurosky.ThinkGear;
using System.Xml.Serialization;

namespace PersistenceLayer
{
    /// <summary>
    /// Contains statistical information of a user's data
    /// </summary>
    [XmlRoot]
    public class StatisticalData
    {
        /// <summary>
        /// The private backing fields hold the values; only the public properties appear in the
        /// XML, and every statistic defaults to 0.
        /// </summary>
        [XmlIgnore]
        private float average;
        [XmlIgnore]
        private float standardDeviation;
        [XmlIgnore]
        private float bayesianAverage;
        [XmlIgnore]
        private float kurtosis;
        [XmlIgnore]
        private float weightedAverage;

        /// <summary>
        /// The element name comes from the property name, so renaming a property changes the XML
        /// and breaks reading files that were saved earlier.
        /// </summary>
        [XmlElement]
        public float Average { get { return average; } set { average = value; } }
        [XmlElement]
        public float WeightedAverage { get { return weightedAverage; } set { weightedAverage = value; } }
        [XmlElement]
        public float StandardDeviation { get { return standardDeviation; } set { standardDeviation = value; } }
        [XmlElement]
        public float Kurtosis { get { return kurtosis; } set { kurtosis = value; } }
        [XmlElement]
        public float BayesianAverage { get { return bayesianAverage; } set { bayesianAverage = value; } }
    }
}
