using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Alchemy.Helpers;
using Alchemy.Hardware.Neurosky.ThinkGear;
using Alchemy.Silverlight.Helpers;
using BrainYogaJournal.Localization.SampleUsers;

namespace PersistenceLayer
{
    /// <summary>
    /// Holds the selected user's sessions, memos and achievements in memory and mirrors them into
    /// XML files in FileDirectory. There is one user file for all users. Each user also has a main
    /// file and a memo file named by user id, and each session has its own file named by session
    /// id.
    /// </summary>
    public class Persistence
    {
        #region variables

        private ListSessions listPersistence;
        private MemoData memos;
        private UserPersistence userPersistence;

        private Guid id;

        public System.Guid CurrentUser
        {
            get { return id; }
        }

        /// <summary>
        /// This is the directory that all files are to be stored in
        /// </summary>
        private string fileDirectory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "BrainYogaJournal");
        /// <summary>
        /// Changing the directory after InitializePersistance sends later reads and writes to the
        /// new place without moving existing files.
        /// </summary>
        public string FileDirectory
        {
            get { return fileDirectory; }
            set { fileDirectory = value; }
        }

        /// <summary>
        /// This is the base file name used in the directory / Used to find the main file.
        /// </summary>
        private string mainFileName = "data_";
        public string FileName
        {
            get { return mainFileName; }
            set { mainFileName = value; }
        }
        /// <summary>
        /// This is the base file name used in the directory / Used to find the session file.
        /// </summary>
        private string sessionfileName = "sessiondata_";
        public string SessionFileName
        {
            get { return sessionfileName; }
            set { sessionfileName = value; }
        }

        /// <summary>
        /// This is the file extension of the main file.
        /// </summary>
        private string mainFileExtension = ".xml";

        /// <summary>
        /// This is the base file name used in the directory / Used to find the memo file.
        /// </summary>
        private string memoFileName = "memodata_";

        /// <summary>
        /// This is the file extension of the memo file.
        /// </summary>
        private string memoFileExtension = ".xml";

        /// <summary>
        /// This is the file name of the user file.
        /// </summary>
        private string userFileName = "userdata.xml";

        /// <summary>
        /// This is the file extension of the session file.
        /// </summary>
        private string sessionfileExtension = ".xml";

        /// <summary>
        /// Used to show what a null entry is treated as.
        /// </summary>
        private string emptyMemoString = "";

        /// <summary>
        /// Id for the default language
        /// </summary>
        private string defaultLanguage = "";

        /// <summary>
        /// Default theme
        /// </summary>
        private string defaultTheme = "";

        #endregion variables

        #region constructors

        /// <summary>
        /// This initializes a persistance layer without any special input.  Data is written to the 
        /// default data storage directory.
        /// </summary>
        public Persistence()
        {

        }

        /// <summary>
        /// This initializes a persistance layer that takes input about the data directory and the base name
        /// of the file(s)
        /// </summary>
        /// <param name="_fileDirectory">This is the directory that all files are to be stored in/ Used to find the session file..</param>
        /// <param name="_fileName">This is the base file name used in the directory.</param>
        /// 
        public Persistence(string _fileDirectory, string _fileName, string _sessionfileName)
        {
            // Only the directory and the main and session base names change here. The memo and
            // user file names keep their defaults.
            fileDirectory = _fileDirectory;
            mainFileName = _fileName;
            sessionfileName = _sessionfileName;
        }

        #endregion constructors

        /// <summary>
        /// This reads in the user file
        /// </summary>
        public void InitializePersistance()
        {
            // The directory must exist before any file here is read or written. This method is
            // also the one that sets userPersistence, so it must run before any member that
            // touches users.
            if (!Directory.Exists(fileDirectory))
                Directory.CreateDirectory(fileDirectory);
            GetUserXmlFile(GetUserFilePath());
            if (userPersistence.IsFirstRun)
            {
                GenerateSampleUserZenMaster();
                // Clearing the flag and saving the user file at once keeps the sample user from
                // being generated again on the next start.
                userPersistence.IsFirstRun = false;
                SaveUsers();
                // The sample user is selected only while its data is generated. Afterwards no user
                // is selected, so callers must call SelectUser before reading or saving session
                // data.
                id = Guid.Empty;
            }
        }

        /// <summary>
        /// Generates sample data for the Zen Master user
        /// </summary> 
        public void GenerateSampleUserZenMaster()
        {
            Random generator = new Random();
            
            AddUser(SampleUsers.ZenMasterUser);
            User zenMaster = null;
            // Every user with the sample name is flagged. If several match, the last one is the
            // one selected and filled with data.
            foreach (User u in Users)
            {
                if (u.Name == SampleUsers.ZenMasterUser)
                {
                    u.IsSampleUser = true;
                    zenMaster = u;
                }
            }

            if (zenMaster != null)
            { 
                // Selecting the user first loads its memo and main data and sets id.
                // CreateOrEditMemo, AddNewSession and Save all use id to build their file paths.
                SelectUser(zenMaster.Id);

                List<KeyValuePair<string, string>> allMemoStrings = ResourceHelper.GetRecourceStrings(new SampleMemo()).ToList();
               
                for (int day = 1; day < 26; day++)
                {
                    List<int> attentions = new List<int>();
                    List<int> meditations = new List<int>();
                    List<DateTime> timestamps = new List<DateTime>();
                    DateTime baseDate = DateTime.UtcNow;
                    // Days run from 1 to 25, so the date exists in every month. Because the upper
                    // bound of Random.Next is exclusive, the hour is 8 to 19 and the minute 0 to
                    // 59. Every sample session falls in the current month.
                    baseDate = new DateTime(baseDate.Year, baseDate.Month, day, generator.Next(8,20), generator.Next(0,60), 0);
                    int middleAttentionBase = 1;
                    int middleAttentionMax = 1;
                    int middleMeditationBase = 0;
                    int middleMeditationMax = 0;
                    
                    // attentions in the right direction
                
                    if (day <= 10)
                    {
                        // Attention rises in three steps: about 40 to 60 on days 1 to 10, 60 to 70
                        // on days 11 to 19, and 70 to 100 on days 20 to 25.
                        middleAttentionBase = generator.Next(40, 60);
                        // The maximum is drawn from the base up to 60, so the band stays inside 40
                        // to 60. For example, a base of 55 gives a maximum between 55 and 60.
                        middleAttentionMax = generator.Next(middleAttentionBase, 61);
                    }
                    else if (day < 20)
                    {
                        middleAttentionBase = generator.Next(60, 70);
                        middleAttentionMax = generator.Next(middleAttentionBase, 71);
                    }
                    else
                    {
                        middleAttentionBase = generator.Next(70, 101);
                        middleAttentionMax = generator.Next(middleAttentionBase, 101);
                    }
                
                    // meditations in the right direction
                
                    if (day <= 5 || day > 20)
                    {
                        // low
                        middleMeditationBase = generator.Next(40, 60);
                        // Meditation is low on days 1 to 5 and 21 to 25, medium on days 6 to 14,
                        // and high on days 15 to 20. Day 15 falls to the last branch because the
                        // middle test is strict.
                        middleMeditationMax = generator.Next(middleMeditationBase, 61);
                    }
                    else if (day < 15 && day > 5)
                    {
                        // medium   
                        middleMeditationBase = generator.Next(60, 70);
                        middleMeditationMax = generator.Next(middleMeditationBase, 71);
                    }
                    else
                    {
                        middleMeditationBase = generator.Next(70, 101);
                        middleMeditationMax = generator.Next(middleMeditationBase, 101);
                    }
                    CreateOrEditMemo(allMemoStrings[generator.Next(0, allMemoStrings.Count)].Value, baseDate.Date);
                    // 300 samples one second apart, so each sample session is 299 seconds long
                    // from its first to its last timestamp.
                    for (int second = 0; second < 300; second++)
                    {
                        timestamps.Add(baseDate.Add(new TimeSpan(0, 0, second)));
                        if (second < 30)
                        {
                            // The first thirty seconds are noisy: attention is 0 to 99 and
                            // meditation is 0 to 79.
                            attentions.Add(generator.Next(0, 100 ));
                            meditations.Add(generator.Next(0, 80));
                        
                        }
                        else if (second > 270)
                        {
                            attentions.Add(generator.Next(0, 100));
                            // 60 to 99 minus 15 gives 45 to 84, so the last thirty seconds settle
                            // into a higher meditation range.
                            meditations.Add(Math.Abs(generator.Next(60, 100) - 15 ));
                        }
                        else
                        {
                            // Random.Next returns the lower bound when both bounds are equal, so a
                            // band whose maximum equals its base yields that base every second
                            // instead of throwing. Otherwise the values run from the base to the
                            // maximum minus one.
                            attentions.Add(generator.Next(middleAttentionBase, middleAttentionMax));
                            meditations.Add(generator.Next(middleMeditationBase, middleMeditationMax));
                        }
                    }
                    AddNewSession(attentions, meditations, timestamps); 
                }

                foreach (StandardAchievements standardAchievement in EnumHelper.GetEnumValues<StandardAchievements>())
                {
                    // Next(0, 4) > 2 holds only for 3, so each standard achievement is granted
                    // with a chance of one in four.
                    AchievementDictionary[standardAchievement] = generator.Next(0, 4) > 2;
                }
                foreach (BrainYogaJournal.MindsetJournalAchievements journalAchievement in EnumHelper.GetEnumValues<BrainYogaJournal.MindsetJournalAchievements>())
                {
                    JournalAchievementDictionary[journalAchievement] = true;
                }
                
                // AddNewSession has already written the session files. This writes the session
                // list and memos. The IsSampleUser flag reaches disk through SaveUsers on the
                // first-run path.
                Save();
            }
        }


        /// <summary>
        /// Used to select a user after login
        /// </summary>
        /// <param name="userID"></param>
        public void SelectUser(Guid userID)
        {
            // The memo and main files are chosen by id, so id must be set before they are loaded.
            // A missing file leaves empty data for this user; an unreadable one throws.
            id = userID;
            GetMemoXmlFile(GetMemoFilePath());
            GetXmlFile(GetMainFilePath());
      
            if (listPersistence.AchievementDictionary == null)
            {
                listPersistence.AchievementDictionary = new SerializableDictionary<StandardAchievements, bool>();
            }
            // Every achievement in the enum gets an entry defaulting to false, so lookups by key
            // do not miss after selection. Values already stored are kept.
            foreach (StandardAchievements standardAchievement in EnumHelper.GetEnumValues<StandardAchievements>())
            {
                if (!listPersistence.AchievementDictionary.ContainsKey(standardAchievement))
                {
                    listPersistence.AchievementDictionary.Add(standardAchievement, false);
                }
            }
            foreach (BrainYogaJournal.MindsetJournalAchievements journalAchievement in EnumHelper.GetEnumValues<BrainYogaJournal.MindsetJournalAchievements>())
            {
                if (!listPersistence.JournalAchievementDictionary.ContainsKey(journalAchievement))
                {
                    listPersistence.JournalAchievementDictionary.Add(journalAchievement, false);
                }
            }
        }

        public DateTime LastUpdateCheck
        {
            get { return userPersistence.LastUpdateCheck; }
            set
            {
                // The user file is rewritten on every set.
                userPersistence.LastUpdateCheck = value;
                SaveUsers();
            }
        }

        /// <summary>
        /// Adds a user
        /// </summary>
        /// <param name="userName">Name of the user being added</param>
        public void AddUser(string userName)
        {
            User newUser = new User();
            newUser.Id = Guid.NewGuid();
            newUser.Name = userName;
            newUser.Language = defaultLanguage;
            newUser.Theme = defaultTheme;
            userPersistence.AddUser(newUser);
            SaveUsers();
        }


        /// <summary>
        /// Removes a user
        /// </summary>
        /// <param name="userName"></param>
        public void RemoveUser(string userName)
        {
            // DeleteUser needs the user's Id to find its files, so it runs before the user leaves
            // the list. Its failures are swallowed, so the user is removed even when some files
            // remain.
            User removeUser = userPersistence.FindUser(userName);
            DeleteUser(removeUser);
            Users.Remove(removeUser);
            SaveUsers();
        }

        /// <summary>
        /// Changes the language for the specified user
        /// </summary>
        /// <param name="id">Id of the user being changed</param>
        /// <param name="language">Language to be changed to.</param>
        public void ChangeUserLanguage(Guid id, string language)
        {
            User changeUser;
            try
            {
                // First throws when no user has the id. The catch turns that into a silent no-op,
                // and nothing is saved.
                changeUser = userPersistence.Users.First(m => m.Id == id);
            }
            catch
            {
                return;
            }
            changeUser.Language = language;
            SaveUsers();
        }

        /// <summary>
        /// Returns the selected language for the specified user.
        /// </summary>
        /// <param name="id">Id of the user that the Language is being retrieved for.</param>
        /// <returns>Language for the user specified, if none are available, null.</returns>
        public string GetUserLanguage(Guid id)
        {
            User user;

            try
            {
                // An unknown id gives null instead of an exception.
                user = userPersistence.Users.First(m => m.Id == id);
            }
            catch
            {
                return null;
            }
            return user.Language;
        }
 
        /// <summary>
        /// Returns the selected theme for the specified user.
        /// </summary>
        /// <param name="id">Id of the user that the theme is being retrieved for.</param>
        /// <returns>Theme for the user specified, if none are available, null.</returns>
        public string GetUserTheme(Guid id)
        {
            User user;

            try
            {
                user = userPersistence.Users.First(m => m.Id == id);
            }
            catch
            {
                return null;
            }
            return user.Theme;
        }

        /// <summary>
        /// Changes the users theme
        /// </summary>
        /// <param name="id">Id of user being changed</param>
        /// <param name="theme">Theme</param>
        public void ChangeUserTheme(Guid id, string theme)
        {
            User changeUser;
            try
            {
                changeUser = userPersistence.Users.First(m => m.Id == id);
            }
            catch
            {
                return;
            }
            changeUser.Theme = theme;
            SaveUsers();
        }

        /// <summary>
        /// Changes the users theme and language
        /// </summary>
        /// <param name="id">Id of user being changed</param>
        /// <param name="theme">Theme</param>
        /// <param name="language">Language</param>
        public void ChangeUserThemeAndLanguage(Guid id, string theme, string language)
        {
            User changeUser;
            try
            {
                // An unknown id changes nothing and writes nothing.
                changeUser = userPersistence.Users.First(m => m.Id == id);
            }
            catch
            {
                return;
            }
            changeUser.Theme = theme;
            changeUser.Language = language;
            SaveUsers();
        }

        /// <summary>
        /// Deletes all currently recorded data. (from current user only)
        /// </summary>
        public void DeleteAll()
        {
            // Session files are deleted while the old list still holds their ids, because those
            // ids are gone once the list is replaced. Save then overwrites the main and memo files
            // with the empty data.
            DeleteListSessionData(listPersistence.Sessions);
            listPersistence = new ListSessions();
            memos.ClearMemos();
            Save();
        }

        /// <summary>
        /// Deletes all currently recorded users.
        /// </summary>
        public void DeleteAllUsers()
        {
            userPersistence = new UserPersistence();
            SaveUsers();
            Save();
        }

        /// <summary>
        /// Deletes all of the sessions stored for the given user.
        /// </summary>
        public void DeleteUser(User user)
        {
            TextReader localTextReader = null;

            try
            {
                string filePath = GetMainFilePath(user);
                if (File.Exists(filePath))
                {
                    // The reader is closed before File.Delete because a file still open for
                    // reading cannot be deleted. Any exception stops the remaining deletes and is
                    // ignored.
                    localTextReader = new StreamReader(filePath);
                    string xmlString = localTextReader.ReadToEnd();
                    ListSessions deletelistPersistance = SerializationHelper.Deserialize<ListSessions>(xmlString);
                    DeleteListSessionData(deletelistPersistance.Sessions);
                    localTextReader.Close();
                    File.Delete(filePath);
                }

                filePath = GetMemoFilePath(user);
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch
            {

            }
            finally
            {
                if (localTextReader != null)
                {
                    localTextReader.Close();
                }
            }
        }

        private void DeleteListSessionData(List<GlobalPersistence> sessions)
        {
            foreach (GlobalPersistence session in sessions)
            {
                // File.Delete does not throw for a missing file, so a session whose file is
                // already gone is passed over. The directory itself must exist.
                File.Delete(GetSessionFilePath(session.Id));
            }
        }

        /// <summary>
        /// This builds the histogram of data
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        private int[] GenerateHistogram(List<int> points)
        {
            // There is one slot per value from 0 to 100, so every point must lie in that range.
            // For example, points 0, 50 and 50 give slot 0 = 1 and slot 50 = 2.
            int[] localHistogram = new int[101];

            foreach (int point in points)
            {
                localHistogram[point]++;
            }

            return localHistogram;
        }

        /// <summary>
        /// This builds the quartiles of data
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        private int[] GenerateQuartiles(List<int> points)
        {
            // These are fixed bands of the 0 to 100 scale, not quartiles of the data: 0 to 25, 26
            // to 50, 51 to 75, and above 75. A value of 25 counts in the first band and 26 in the
            // second. Values below 0 also land in the first band.
            int[] localQuartile = new int[4];

            foreach (int point in points)
            {
                if (point <= 25)
                {
                    localQuartile[0]++;
                }
                else if (point <= 50)
                {
                    localQuartile[1]++;
                }
                else if (point <= 75)
                {
                    localQuartile[2]++;
                }
                else
                {
                    localQuartile[3]++;
                }
            }

            return localQuartile;
        }

        /// <summary>
        /// Creates or edits memos
        /// </summary>
        /// <param name="text"></param>
        /// <param name="date"></param>
        public void CreateOrEditMemo(string text, DateTime date)
        {
            // Text must not be null. Empty text is ignored, so this never clears an existing memo.
            // When a day already has memos, only the first one is edited.
            if (text.Length > 0)
            {
                if (memos.GetMemos(date).Count > 0 && memos.GetMemos(date)[0] != null)
                {
                    Memo editMemo = memos.GetMemos(date)[0];
                    editMemo.Text = text;
                    editMemo.Date = date;
                }
                else
                {
                    memos.AddMemo(text, date);
                }
            }
        }

        #region returnData

        /// <summary>
        /// This returns all of the memo data
        /// </summary>
        /// <returns></returns>
        private List<Memo> ReturnMemoData()
        {
            // Reads the saved memo file, not the in-memory memos, so unsaved edits are not seen.
            // StreamReader throws if the file does not exist yet.
            TextReader localTextReader = new StreamReader(GetMemoFilePath());
            string xmlString = localTextReader.ReadToEnd();
            List<Memo> localMemoPersistance = SerializationHelper.Deserialize<MemoData>(xmlString).GetMemos();

            localTextReader.Close();
            localTextReader.Dispose();

            return localMemoPersistance;
        }
        private List<Memo> ReturnMemoData(DateTime date)
        {
            TextReader localTextReader = new StreamReader(GetMemoFilePath());
            string xmlString = localTextReader.ReadToEnd();
            List<Memo> localMemoPersistance = SerializationHelper.Deserialize<MemoData>(xmlString).GetMemos(date);

            localTextReader.Close();
            localTextReader.Dispose();

            return localMemoPersistance;
        }

        /// <summary>
        /// This returns all the memos recorded for the appropriate date range
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public List<Memo> ReturnMemoData(DateTime startDate, DateTime endDate)
        {

            // Like the other file readers, this returns only what was last saved and throws when
            // the memo file is missing.
            TextReader localTextReader = new StreamReader(GetMemoFilePath());

            string xmlString = localTextReader.ReadToEnd();
            List<Memo> localMemoPersistance = SerializationHelper.Deserialize<MemoData>(xmlString).GetMemos(startDate,endDate);

            localTextReader.Close();
            localTextReader.Dispose();

            return localMemoPersistance;
        }

        public List<Memo> MemoData()
        {
            // Returns the in-memory memos, including changes not yet saved.
            return memos.GetMemos();
        }

        public List<Memo> MemoData(DateTime date)
        {
            return memos.GetMemos(date);
        }

        public List<Memo> MemoData(DateTime startDate, DateTime endDate)
        {
            return memos.GetMemos(startDate, endDate);
        }

        public string MemoDataString(DateTime date)
        {
            List<Memo> localMemoPersistance = MemoData(date);
            // A day without a memo gives emptyMemoString.
            if(localMemoPersistance.Count > 0 && localMemoPersistance[0] != null) return localMemoPersistance[0].Text;
            return emptyMemoString;
        }

        /// <summary>
        /// This returns the list of data
        /// </summary>
        /// <param name="sessions"></param>
        /// <returns></returns>
        private List<SessionData> ReturnListSessionData(List<GlobalPersistence> sessions)
        {
            List<SessionData> localSessionData = new List<SessionData>();

            foreach (GlobalPersistence session in sessions)
            {
                // Reads one file per session, in list order. A missing session file throws and
                // aborts the whole result.
                TextReader localTextReader = new StreamReader(GetSessionFilePath(session.Id));

                string xmlString = localTextReader.ReadToEnd();
                SessionData localSegment = SerializationHelper.Deserialize<SessionData>(xmlString);
                localSessionData.Add(localSegment);

                localTextReader.Close();
                localTextReader.Dispose();
            }

            return localSessionData;
        }

        /// <summary>
        /// This returns all of the data
        /// </summary>
        /// <returns></returns>
        public SessionList ReturnAll()
        {
            SessionList returnSession = new SessionList()
            {

                UserData = listPersistence.Sessions,
                SessionData = ReturnListSessionData(listPersistence.Sessions),
                MemosData = memos.GetMemos()
            };

            return returnSession;
        }

        /// <summary>
        /// This returns all of the data that is part of a particular date
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public SessionList ReturnAllFromDate(DateTime date)
        {
            // Session starts are converted to local time before their dates are compared. Only the
            // date part of the argument is used.
            List<GlobalPersistence> userData = listPersistence.Sessions.Where(s => s.SessionStart.ToLocalTime().Date == date.Date).ToList();

            SessionList returnSession = new SessionList();
            returnSession.UserData = userData;
            returnSession.SessionData = ReturnListSessionData(userData);

            List<Memo> tempMemos = new List<Memo>();
            tempMemos.AddRange(memos.GetMemos(date));

            returnSession.MemosData = tempMemos;
            return returnSession;
        }

        /// <summary>
        /// This returns all of the data within a specified date range
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public SessionList ReturnAllFromDateRange(DateTime startDate, DateTime endDate)
        {
            List<GlobalPersistence> userData = listPersistence.Sessions.Where(s => s.SessionStart.ToLocalTime().Date >= startDate.Date && s.SessionStart.ToLocalTime().Date <= endDate.Date).ToList();

            SessionList returnSession = new SessionList()
            {
                UserData = userData,
                SessionData = ReturnListSessionData(userData),
                MemosData = memos.GetMemos(startDate, endDate)
            };

            return returnSession;
        }

        /// <summary>
        /// This returns all of the data within a specified date and time range
        /// </summary>
        /// <param name="startDateTime"></param>
        /// <param name="endDateTime"></param>
        /// <returns></returns>
        public SessionList ReturnAllFromDateTimeRange(DateTime startDateTime, DateTime endDateTime)
        {
            // Both bounds are exclusive, so a session starting exactly at either end is left out.
            List<GlobalPersistence> userData = listPersistence.Sessions.Where(s => s.SessionStart.ToLocalTime() > startDateTime && s.SessionStart.ToLocalTime() < endDateTime).ToList();
          
            SessionList returnSession = new SessionList()
            {
                UserData = userData,
                SessionData = ReturnListSessionData(userData),
                MemosData = memos.GetMemos(startDateTime, endDateTime)
            };

            return returnSession;
        }

        /// <summary>
        /// This returns data that has a certain session id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public SessionList ReturnSessionByID(Guid id)
        {
            // First throws when the id is not in the selected user's session list.
            GlobalPersistence sessionData = listPersistence.Sessions.First(s => s.Id == id);

            SessionList returnSession = new SessionList();
            returnSession.UserData.Add(sessionData);
            returnSession.SessionData = ReturnListSessionData(returnSession.UserData);
            List<Memo> tempMemos = new List<Memo>();
            tempMemos.AddRange(memos.GetMemos(sessionData.SessionStart.ToLocalTime().Date));
            returnSession.MemosData = tempMemos;
            return returnSession;
        }

        #endregion returnData

        /// <summary>
        /// Returns a full file path to where the session data is stored
        /// </summary>
        /// <returns></returns>
        private string GetMainFilePath()
        {
            // Uses the selected user's id, so the path belongs to whichever user SelectUser last
            // chose.
            return Path.Combine(fileDirectory, mainFileName + id.ToString() + mainFileExtension);
        }


        /// <summary>
        /// Returns a full file path to where the session data is stored
        /// </summary>
        /// <returns></returns>
        private string GetMainFilePath(User user)
        {
            return Path.Combine(fileDirectory, mainFileName + user.Id.ToString() + mainFileExtension);
        }

        /// <summary>
        /// Returns the full file path of a given session
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private string GetSessionFilePath(Guid id)
        {
            return Path.Combine(fileDirectory, sessionfileName + id.ToString() + sessionfileExtension);
        }

        private string GetMemoFilePath()
        {
            return Path.Combine(fileDirectory, memoFileName + id.ToString() + memoFileExtension);
        }


        private string GetMemoFilePath(User user)
        {
            return Path.Combine(fileDirectory, memoFileName + user.Id.ToString() + memoFileExtension);
        }

        private string GetUserFilePath()
        {
            return Path.Combine(fileDirectory, userFileName );
        }

        public void AddAchievements(Dictionary<StandardAchievements, bool> newAchievements)
        {
            List<StandardAchievements> newAchievs = new List<StandardAchievements>();
            foreach (KeyValuePair<StandardAchievements, bool> newAchievement in newAchievements)
            {
                if (!listPersistence.AchievementDictionary.ContainsKey(newAchievement.Key))
                {
                    newAchievs.Add(newAchievement.Key);
                }
                else
                {
                    // An existing achievement can only be switched on: a stored true with a new
                    // false stays true. Unknown keys are added after the loop with the value
                    // given.
                    listPersistence.AchievementDictionary[newAchievement.Key] = listPersistence.AchievementDictionary[newAchievement.Key] || newAchievement.Value;
                }
            }
            foreach (StandardAchievements achievement in newAchievs)
            {
                listPersistence.AchievementDictionary.Add(achievement, newAchievements[achievement]);
            }
        }

        public void AddAchievement(StandardAchievements achievement)
        {
            if (!listPersistence.AchievementDictionary.ContainsKey(achievement))
            {
                listPersistence.AchievementDictionary.Add(achievement, true);
            }

            // Granting is one-way: the value ends up true whether the key was new or already
            // present.
            listPersistence.AchievementDictionary[achievement] = true;
        }

        public void AddAchievement(BrainYogaJournal.MindsetJournalAchievements achievement)
        {
            if (!listPersistence.JournalAchievementDictionary.ContainsKey(achievement))
            {
                listPersistence.JournalAchievementDictionary.Add(achievement, true);
            }

            listPersistence.JournalAchievementDictionary[achievement] = true;
        }

        public SerializableDictionary<StandardAchievements, bool> AchievementDictionary
        {
            get { return listPersistence.AchievementDictionary; }
            set { listPersistence.AchievementDictionary = value; }
        }

        public SerializableDictionary<BrainYogaJournal.MindsetJournalAchievements, bool> JournalAchievementDictionary
        {
            get { return listPersistence.JournalAchievementDictionary; }
            set { listPersistence.JournalAchievementDictionary = value; }

        }

        /// <summary>
        /// Checks whether the total length of all recorded sessions exceeds 24 hours.
        /// </summary>
        /// <returns>True if the summed session lengths are more than 24 hours.</returns>
        public bool MindsetUsed24Hours
        {
            get
            {
                TimeSpan totalSpan = new TimeSpan(0);
                try
                {
                    foreach (GlobalPersistence session in listPersistence.Sessions)
                    {
                        // The running total is checked after each session, and the loop stops as
                        // soon as it passes 24 hours. Exactly 24 hours gives false. With
                        // 299-second sessions it takes 289 to pass 86,400 seconds, so the 25
                        // sample sessions total 7,475 seconds and give false. Any exception while
                        // summing also gives false.
                        if ((totalSpan += session.SessionLength) > new TimeSpan(24, 0, 0))
                        {
                            return true;
                        }
                    }
                }
                catch
                {
                }
                return false;
            }
        }

        public List<User> Users
        {
            get { return userPersistence.Users; }
        }


        /// <summary>
        /// Overrides memo if on same day
        /// </summary>
        /// <param name="text"></param>
        public void AddNewMemo( string text )
        {
            memos.AddMemo(text);
            
        }

        /// <summary>
        /// Overrides memo if on same day
        /// </summary>
        /// <param name="text"></param>
        public void AddNewMemo( string text, DateTime date )
        {
            memos.AddMemo(text, date);
            
        }

        /// <summary>
        /// This adds a new session into the persistance layer, WITHOUT checking the main file.
        /// This should work everytime.
        /// Returns a session ID for the deviceSegment
        /// </summary>
        /// <param name="attention"></param>
        /// <param name="meditation"></param>
        /// <param name="timeStamp"></param>
        public Guid AddNewSession(List<int> attention, List<int> meditation, List<DateTime> timeStamp)
        {
            return AddNewSession(attention, meditation, timeStamp, GetMainFilePath());
        }

        /// <summary>
        /// This adds a new session into the persistance layer, WITHOUT checking the main file.
        /// This should work everytime.
        /// </summary>
        /// <param name="attention"></param>
        /// <param name="meditation"></param>
        /// <param name="timeStamp"></param>
        public Guid AddNewSession(List<int> attention, List<int> meditation, List<DateTime> timeStamp, string filePath)
        {
            GlobalPersistence globalSegment = new GlobalPersistence();
            // Lists of unequal length are rejected before anything is stored or written.
            if ((attention.Count != meditation.Count) || (meditation.Count != timeStamp.Count))
            {
                return Guid.Empty;
            }

            Guid sessionGUID = Guid.NewGuid();

            globalSegment.Id = sessionGUID;
            // At least one timestamp is needed. The length runs from the first to the last
            // timestamp, so one sample gives zero and 300 one-second samples give 299 seconds.
            globalSegment.SessionLength = timeStamp[timeStamp.Count - 1] - timeStamp[0];
            globalSegment.SessionStart = timeStamp[0];

            StatisticalData attentionDataLocal = new StatisticalData();
            StatisticalData meditationDataLocal = new StatisticalData();
           
            CorrelationData correlationLocal = new CorrelationData(); 
            SessionData localSegment = new SessionData();

            attentionDataLocal.Average = Statistics.Average(attention);
            attentionDataLocal.BayesianAverage = Statistics.Bayesian(attention, 40, 30);
            attentionDataLocal.Kurtosis = Statistics.Kurtosis(attention);
            attentionDataLocal.StandardDeviation = Statistics.StdDev(attention);
            attentionDataLocal.WeightedAverage = Statistics.WeightedAverage(attention, 20, 40);

            meditationDataLocal.Average = Statistics.Average(meditation);
            meditationDataLocal.BayesianAverage = Statistics.Bayesian(meditation, 40, 30);
            meditationDataLocal.Kurtosis = Statistics.Kurtosis(meditation);
            meditationDataLocal.StandardDeviation = Statistics.StdDev(meditation);
            meditationDataLocal.WeightedAverage = Statistics.WeightedAverage(meditation, 20, 40);
            
            // A null result from either statistic is stored as 0.
            correlationLocal.Correlation = Statistics.Pearson(attention,meditation) ?? 0;
            correlationLocal.Covariance = Statistics.Covariance(attention, meditation) ?? 0; 

            globalSegment.AttentionData = attentionDataLocal;
            globalSegment.MeditationData = meditationDataLocal;
            globalSegment.Correlation = correlationLocal;
            // This is the part where the global data segment gets stored
            listPersistence.AddSession(globalSegment);

            // This is the part where the session data segment gets stored 
            localSegment.AttentionHistogram = GenerateHistogram(attention);
            localSegment.MeditationHistogram = GenerateHistogram(meditation);
            localSegment.AttentionQuartile = GenerateQuartiles(attention);
            localSegment.MeditationQuartile = GenerateQuartiles(meditation);

            string serializeString = SerializationHelper.Serialize(localSegment);
            // The session file is written at once, but the session summary stays only in memory
            // until Save writes the main file.
            TextWriter sessionWriter = new StreamWriter(GetSessionFilePath(sessionGUID));
            sessionWriter.Write(serializeString);
            sessionWriter.Close();
            sessionWriter.Dispose();
            return sessionGUID;
        }


        /// <summary>
        /// Grabs the stored XML file and puts it into the listPersistance
        /// </summary>
        private void GetXmlFile(string filePath)
        {
            TextReader localTextReader = null;

            try
            {
                if (File.Exists(filePath))
                {
                    localTextReader = new StreamReader(filePath);
                    string xmlString = localTextReader.ReadToEnd();
                    // A file that fails to read or parse throws, so the next Save cannot write an
                    // empty list over it.
                    listPersistence = SerializationHelper.Deserialize<ListSessions>(xmlString);
                }
                else
                {
                    listPersistence = new ListSessions();
                }
            }
            finally
            {
                if (localTextReader != null)
                {
                    localTextReader.Close();
                    localTextReader.Dispose();
                }
            }
        }

        /// <summary>
        /// Grabs the stored XML file and puts it into the memos
        /// </summary>
        private void GetMemoXmlFile(string filePath)
        {
            TextReader localTextReader = null;

            try
            {
                if (File.Exists(filePath))
                {
                    localTextReader = new StreamReader(filePath);
                    string xmlString = localTextReader.ReadToEnd();
                    // An unreadable memo file throws, so the next Save cannot write empty memos over
                    // it.
                    memos = SerializationHelper.Deserialize<MemoData>(xmlString);
                }
                else
                {
                    memos = new MemoData();
                }
            }
            finally
            {
                if (localTextReader != null)
                {
                    localTextReader.Close();
                    localTextReader.Dispose();
                }
            }
        }

        /// <summary>
        /// Grabs the stored XML file and puts it into the userPersistence
        /// </summary>
        private void GetUserXmlFile(string filePath)
        {
            TextReader localTextReader = null;

            try
            {
                if (File.Exists(filePath))
                {
                    localTextReader = new StreamReader(filePath);
                    string xmlString = localTextReader.ReadToEnd();
                    // An unreadable user file throws, so the next SaveUsers cannot write an empty
                    // user list over it.
                    userPersistence = SerializationHelper.Deserialize<UserPersistence> (xmlString);
                   
                }
                else
                {
                    userPersistence = new UserPersistence();
                }
            }
            finally
            {
                if (localTextReader != null)
                {
                    localTextReader.Close();
                    localTextReader.Dispose();
                }
            }
        }

        /// <summary>
        /// This method saves the summary, which includes all information that has been added since the program was last run.
        /// </summary>
        public void Save()
        {
            string serializedXml = SerializationHelper.Serialize(listPersistence);
            // Writes the main file and then the memo file for the selected user. Session files and
            // the user file are written elsewhere.
            TextWriter localWriter = new StreamWriter(GetMainFilePath());
            localWriter.Write(serializedXml);
            localWriter.Close();
            localWriter.Dispose();

            serializedXml = SerializationHelper.Serialize(memos);
            localWriter = new StreamWriter(GetMemoFilePath());
            localWriter.Write(serializedXml);
            localWriter.Close();
            localWriter.Dispose();
        }

        /// <summary>
        /// Saves the user data.
        /// </summary>
        private void SaveUsers()
        {
            string serializedXml = SerializationHelper.Serialize(userPersistence);
            // One user file is shared by all users, and it is rewritten whole each time.
            TextWriter localWriter = new StreamWriter(GetUserFilePath());
            localWriter.Write(serializedXml);
            localWriter.Close();
            localWriter.Dispose();
        }
    }
}
