/*
 * Groups user, session and memo records into three public lists, each created empty in the
 * constructor so none starts out null.
 */
namespace PersistenceLayer
{
    using System.Collections.Generic;

    public class SessionList
    {
        public List<GlobalPersistence> UserData;
        public List<SessionData> SessionData;
        public List<Memo> MemosData;
        public SessionList()
        {
            UserData = new List<GlobalPersistence>();
            SessionData = new List<SessionData>();
            MemosData = new List<Memo>();
            
        }
    }
}
