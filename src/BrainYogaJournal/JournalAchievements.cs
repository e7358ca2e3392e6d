/*
 * Decides which journal awards a user has newly earned from their recorded sessions and memos.
 * Each award has a flag in a value-to-flag dictionary, which either starts all false or comes from
 * saved state. CheckAchievements reads a SessionList and tests each award that is not yet flagged
 * against its fixed limit. It sets the flag of each award that passes and returns only those. The
 * two static lookups turn an award value into its localized name or description for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PersistenceLayer;
using Alchemy.Helpers;

namespace BrainYogaJournal
{
    /// <summary>
    /// Each value gets its own flag in the dictionary built by the constructors, so a new value
    /// also needs a case in both lookups and a check in CheckAchievements before it can be named or
    /// awarded.
    /// </summary>
    public enum MindsetJournalAchievements
    {
        SevenConsecutiveDays,
        FourTimesInOneDay,
        FiveMinuteSession,
        TwentyFiveTimesUsedMindset,
        CreatedTenMemos
    }
 
    public class JournalAchievements
    {
        /// <summary>
        /// Values without a case, such as an integer cast to the enum, fall through to the empty
        /// string.
        /// </summary>
        public static string GetAchievementDescription(MindsetJournalAchievements achievement)
        {
            switch (achievement)
            {
                case MindsetJournalAchievements.SevenConsecutiveDays:
                    return Localization.JournalAchievementsLocalization.SevenConsecutiveDaysDescription;
                case MindsetJournalAchievements.FourTimesInOneDay:
                    return Localization.JournalAchievementsLocalization.FourTimesInOneDayDescription;
                case MindsetJournalAchievements.FiveMinuteSession:
                    return Localization.JournalAchievementsLocalization.FiveMinuteSessionDescription;
                case MindsetJournalAchievements.TwentyFiveTimesUsedMindset:
                    return Localization.JournalAchievementsLocalization.TwentyFiveTimesUsedMindsetDescription;
                case MindsetJournalAchievements.CreatedTenMemos:
                    return Localization.JournalAchievementsLocalization.CreatedTenMemosDescription;
            }

            return "";
        }
        /// <summary>
        /// Matches the description lookup case for case, with the same empty-string fallback.
        /// </summary>
        public static string GetAchievementName(MindsetJournalAchievements achievement)
        {
            switch (achievement)
            {
                case MindsetJournalAchievements.SevenConsecutiveDays:
                    return Localization.JournalAchievementsLocalization.SevenConsecutiveDays;
                case MindsetJournalAchievements.FourTimesInOneDay:
                    return Localization.JournalAchievementsLocalization.FourTimesInOneDay;
                case MindsetJournalAchievements.FiveMinuteSession:
                    return Localization.JournalAchievementsLocalization.FiveMinuteSession;
                case MindsetJournalAchievements.TwentyFiveTimesUsedMindset:
                    return Localization.JournalAchievementsLocalization.TwentyFiveTimesUsedMindset;
                case MindsetJournalAchievements.CreatedTenMemos:
                    return Localization.JournalAchievementsLocalization.CreatedTenMemos;
            }

            return "";
        }

        /// <summary>
        /// Maps each award to whether it has been earned. CheckAchievements indexes it directly for
        /// every value, so it must hold all five keys or the Dictionary indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public Dictionary<MindsetJournalAchievements, bool> achievementDictionary;

        #region limits

        private int consecutiveDaysCounter;
        /// <summary>
        /// Counts gaps between days rather than days, so six one-day gaps in a row make the
        /// seven-day award.
        /// </summary>
        private int consecutiveDaysLimit = 6;
        private int fourTimesInADayCounter;
        private int fourTimesInADayLimit = 4;
        private int fiveMinuteSessionCounter;
        /// <summary>
        /// Compared against TotalSeconds with &gt;=, so a session of exactly 300 seconds qualifies.
        /// </summary>
        private int fiveMinuteSessionLimit = 300; //5 mins
        private int usedMindsetTwentyFiveTimesCounter;
        private int usedMindsetTwentyFiveTimesLimit = 25;
        private int createdTenMemosCounter;
        private int createdTenMemosLimit = 10;

        #endregion

        public JournalAchievements()
        {
            achievementDictionary = new Dictionary<MindsetJournalAchievements, bool>();

            // Seeds one false flag per enum value so the lookups in CheckAchievements find every
            // key.
            var enums = EnumHelper.GetEnumValues<MindsetJournalAchievements>();
            foreach(var e in enums)
                achievementDictionary.Add(e, false);
        }

        public JournalAchievements(Dictionary<MindsetJournalAchievements, bool> _achievementDictionary)
        {
            // A null or empty saved dictionary is treated as no progress and rebuilt with every
            // flag false. A non-empty one is used as it is, even if it lacks some keys.
            if (_achievementDictionary == null || _achievementDictionary.Count == 0)
            {
                achievementDictionary = new Dictionary<MindsetJournalAchievements, bool>();

                var enums = EnumHelper.GetEnumValues<MindsetJournalAchievements>();
                foreach (var e in enums)
                    achievementDictionary.Add(e, false);
            }

            else
            {
                // Keeps the caller's dictionary instance, so flags set by CheckAchievements also
                // show through the caller's reference.
                achievementDictionary = _achievementDictionary;
            }
        }

        /// <summary>
        /// Each award is tested only while its flag is false. Every award that passes is flagged
        /// and appended in check order, so a second call on the same data returns an empty list.
        /// </summary>
        public List<MindsetJournalAchievements> CheckAchievements(SessionList sessions)
        {
            List<MindsetJournalAchievements> newAwardsList = new List<MindsetJournalAchievements>();

            //createdTenMemos
            if (!achievementDictionary[ MindsetJournalAchievements.CreatedTenMemos])
            {
                // Uses >=, so ten or more memos earn it.
                if (sessions.MemosData.Count >= createdTenMemosLimit)
                {
                    achievementDictionary[MindsetJournalAchievements.CreatedTenMemos] = true;
                    newAwardsList.Add(MindsetJournalAchievements.CreatedTenMemos);
                }
            }

            //achievementFiveMinuteSession
            if (!achievementDictionary[MindsetJournalAchievements.FiveMinuteSession])
            {
                // Stops at the first session of five minutes or more, since one is enough.
                foreach (var session in sessions.UserData)
                {
                    if (session.SessionLength.TotalSeconds >= fiveMinuteSessionLimit)
                    {
                        achievementDictionary[MindsetJournalAchievements.FiveMinuteSession] = true;
                        newAwardsList.Add(MindsetJournalAchievements.FiveMinuteSession);
                        break;
                    }
                }
            }

            TimeSpan timespan;

            //achievementFourTimesInDay
            if (!achievementDictionary[MindsetJournalAchievements.FourTimesInOneDay])
            {
                // SessionStart is held in UTC, so sessions are grouped by the user's local
                // calendar date. Without this, a late-evening session could fall on the next UTC
                // day.
                var timeDayQuery = from session in sessions.UserData
                                   group session by session.SessionStart.ToLocalTime().Date
                                       into g
                                       select g;

                foreach (var timeDayElement in timeDayQuery)
                {
                    if (timeDayElement.Count() >= fourTimesInADayLimit)
                    {
                        achievementDictionary[MindsetJournalAchievements.FourTimesInOneDay] = true;
                        newAwardsList.Add(MindsetJournalAchievements.FourTimesInOneDay);
                        break;
                    }
                }
            }

            //achievementSevenConsecutiveDays
            if (!achievementDictionary[MindsetJournalAchievements.SevenConsecutiveDays])
            {
                //query wiele dni:
                var timeQuery = from session in sessions.UserData
                                group session by session.SessionStart.ToLocalTime().Date
                                    into g
                                    select g;

                // Starts far before any session, so the first day's gap is long and resets the
                // counter to zero.
                DateTime previousDateTime = new DateTime(1969, 12, 31);

                // Groups arrive in the order their first session appears in UserData, and the
                // chain follows that order. Example: sessions on days 1 through 7 give six one-day
                // gaps, the counter runs 1 to 6, and the award is made on day 7.
                foreach (var timeElement in timeQuery)
                {
                    timespan = (timeElement.Key.Date - previousDateTime);

                    // The limit is one day plus a small margin. A gap of exactly one day counts as
                    // consecutive, while a two-day gap resets the counter.
                    if (timespan < new TimeSpan(1, 1, 1, 2))
                    {
                        consecutiveDaysCounter++;
                        if (consecutiveDaysCounter >= consecutiveDaysLimit)
                        {
                            achievementDictionary[MindsetJournalAchievements.SevenConsecutiveDays] = true;
                            newAwardsList.Add(MindsetJournalAchievements.SevenConsecutiveDays);
                            break;
                        }
                    }
                    else
                    {
                        consecutiveDaysCounter = 0;
                    }
                    // Updated after the check so the next group's gap is measured from this day.
                    previousDateTime = timeElement.Key;
                }
            }

            //achievementTwentyFiveTimesUsedMindset
            if (!achievementDictionary[MindsetJournalAchievements.TwentyFiveTimesUsedMindset])
            {
                // Counts every recorded session, not distinct days.
                if (sessions.UserData.Count >= usedMindsetTwentyFiveTimesLimit)
                {
                    achievementDictionary[MindsetJournalAchievements.TwentyFiveTimesUsedMindset] = true;
                    newAwardsList.Add(MindsetJournalAchievements.TwentyFiveTimesUsedMindset);
                }
            }

            return newAwardsList;
        }
    }
}
