/*
 * Defines the XML-serialized shape of stored user data. It consists of a root holding the
 * first-run flag, the last update check time and a flat list of user records, each with name,
 * language, theme, id and sample flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;

namespace PersistenceLayer
{
    /// <summary>
    /// One stored user; each public property becomes a child element of the same name.
    /// </summary>
    [XmlRoot(IsNullable=false)]
    public class User
    {
        [XmlIgnore]
        string name;
        [XmlIgnore]
        string language;
        [XmlIgnore]
        string theme;
        [XmlIgnore]
        Guid id;

        [XmlElement]
        public bool IsSampleUser { get; set; }
        
        [XmlElement]
        public string Name { get { return name; } set { name = value; }  }
        [XmlElement]
        public string Language { get { return language; } set { language = value; } }
        [XmlElement]
        public string Theme { get { return theme; } set { theme = value; } }
        [XmlElement]
        public Guid Id { get { return id; } set { id = value; } }
    }

    /// <summary>
    /// Root element of the stored data; the serializer writes the public properties and skips the
    /// private fields.
    /// </summary>
    [XmlRoot("Users", IsNullable = false)]
    public class UserPersistence
    {
        [XmlElement("LastUpdateCheck")]
        public DateTime LastUpdateCheck { get; set; }

        /// <summary>
        /// Defaults to true for a new instance; a stored IsFirstRun element replaces it on load.
        /// </summary>
        [XmlIgnore]
        bool isFirstRun = true;
        [XmlElement("IsFirstRun")]
        public bool IsFirstRun { get { return isFirstRun; } set { isFirstRun = value; } }

        [XmlIgnore]
        List<User> users;

        public UserPersistence()
        {
            users = new List<User>();
        }

        public void AddUser(User user)
        {
            users.Add(user);
        }

        /// <summary>
        /// Matches names exactly and case-sensitively, returning the first hit. First throws when
        /// nothing matches, and the catch turns that, and any other error, into null.
        /// </summary>
        public User FindUser(string name)
        {
            try
            {
                return users.First(user => user.Name == name);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// With no wrapper element, the users appear as repeated User elements directly under
        /// Users.
        /// </summary>
        [XmlElement("User")]
        public List<User> Users { get { return users; } set { users = value; } }
    }
}
