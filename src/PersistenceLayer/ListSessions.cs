/*
 * Holds the data persisted for a user as XML: a list of sessions and two dictionaries recording
 * which achievements and which journal achievements are set. The constructor creates all three
 * collections, so a new instance starts empty rather than null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Alchemy.Hardware.Neurosky.ThinkGear;
using BrainYogaJournal;
using Alchemy.Silverlight.Helpers;

namespace PersistenceLayer
{
    [XmlRoot("Sessions")]
    public class ListSessions
    {
        public ListSessions()
        {
            sessions = new List<GlobalPersistence>();
            achievementDictionary = new SerializableDictionary<StandardAchievements,bool>();
            journalAchievementDictionary = new SerializableDictionary<MindsetJournalAchievements,bool>();
        }

        /// <summary>
        /// Appends to the same list that the Sessions property exposes.
        /// </summary>
        public void AddSession(GlobalPersistence persistence)
        {
            sessions.Add(persistence);
        }

        /// <summary>
        /// Because of XmlElement, each session is written as a repeated Session element directly
        /// under the root, with no wrapping list element.
        /// </summary>
        [XmlElement("Session")]
        public List<GlobalPersistence> Sessions
        {
            get { return sessions; }
            set { sessions = value; }
        }


        [XmlElement("Achievements")]
        public SerializableDictionary<StandardAchievements,bool> AchievementDictionary
        {
            get
            {
                return achievementDictionary;

            }
            set
            {
                achievementDictionary = value;
            }

        }

        [XmlElement("JournalAchievements")]
        public SerializableDictionary<MindsetJournalAchievements,bool> JournalAchievementDictionary
        {
            get
            {
                return journalAchievementDictionary;

            }
            set
            {
                journalAchievementDictionary = value;
            }

        }


        [XmlIgnore]
        private List<GlobalPersistence> sessions;

        private SerializableDictionary<StandardAchievements,bool> achievementDictionary;
        private SerializableDictionary<MindsetJournalAchievements,bool> journalAchievementDictionary;
    }
}
