/*
 * Pins down when the two achievement checkers award. Journal rules are fed SessionLists just below
 * and at each limit, and ThinkGear rules are fed windows of eSense samples. The checkers take the
 * caller's dictionary of earned awards and write new awards into it. Each award is reported only
 * on the call that first earns it. StoredAchievementTests then goes through Persistence to show
 * that awards only switch on and survive a reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alchemy.Hardware.Neurosky.ThinkGear;
using PersistenceLayer;
using Xunit;

namespace BrainYogaJournal.Tests
{
    public class JournalAchievementTests
    {
        /// <summary>
        /// Noon local time keeps the conversion to UTC on the same calendar day in zones under 12
        /// hours from UTC, so AddDays steps land on distinct days.
        /// </summary>
        private static readonly DateTime day = new DateTime(2026, 3, 2, 12, 0, 0, DateTimeKind.Local);

        /// <summary>
        /// Each start is stored in UTC, as the journal keeps it. The defaults are 60-second
        /// sessions and no memos.
        /// </summary>
        private static SessionList Sessions(IEnumerable<DateTime> starts, int seconds = 60, int memos = 0)
        {
            SessionList list = new SessionList();
            foreach (DateTime start in starts)
                list.UserData.Add(new GlobalPersistence { SessionStart = start.ToUniversalTime(), SessionLength = TimeSpan.FromSeconds(seconds) });
            for (int i = 0; i < memos; i++)
                list.MemosData.Add(new Memo("memo " + i));
            return list;
        }

        private static MindsetJournalAchievements[] Check(SessionList sessions)
        {
            return new JournalAchievements().CheckAchievements(sessions).ToArray();
        }

        [Fact]
        public void EachRuleAwardsAtItsLimitAndNotBelow()
        {
            // 299 seconds and 9 memos earn nothing, while 300 and 10 earn both awards. The
            // expected array also fixes the order the checker yields them in.
            Assert.Empty(Check(Sessions(new[] { day }, 299, 9)));
            Assert.Equal(new[] { MindsetJournalAchievements.CreatedTenMemos, MindsetJournalAchievements.FiveMinuteSession },
                Check(Sessions(new[] { day }, 300, 10)));

            Assert.Empty(Check(Sessions(Enumerable.Repeat(day, 3))));
            Assert.Equal(new[] { MindsetJournalAchievements.FourTimesInOneDay }, Check(Sessions(Enumerable.Repeat(day, 4))));

            Assert.Empty(Check(Sessions(Enumerable.Range(0, 6).Select(d => day.AddDays(d)))));
            Assert.Equal(new[] { MindsetJournalAchievements.SevenConsecutiveDays }, Check(Sessions(Enumerable.Range(0, 7).Select(d => day.AddDays(d)))));
            // Days 0, 1, 2, 4, 5, 6 and 7 make seven distinct days with a gap after the third. The
            // longest run is four, so there is no award.
            Assert.Empty(Check(Sessions(Enumerable.Range(0, 7).Select(d => day.AddDays(d < 3 ? d : d + 1)))));

            // 24 sessions two days apart never reach four in a day or seven in a row. The 25th, on
            // day 100, earns only the 25-uses award.
            List<DateTime> spread = Enumerable.Range(0, 24).Select(d => day.AddDays(2 * d)).ToList();
            Assert.Empty(Check(Sessions(spread)));
            spread.Add(day.AddDays(100));
            Assert.Equal(new[] { MindsetJournalAchievements.TwentyFiveTimesUsedMindset }, Check(Sessions(spread)));
        }

        [Fact]
        public void AnAwardIsReturnedOnceAndKeptInTheCallersDictionary()
        {
            // The default dictionary of a fresh checker, with nothing earned, is handed to a
            // second checker. This lets the test watch what CheckAchievements writes into it.
            Dictionary<MindsetJournalAchievements, bool> stored = new JournalAchievements().achievementDictionary;
            JournalAchievements achievements = new JournalAchievements(stored);
            SessionList sessions = Sessions(Enumerable.Repeat(day, 4));

            Assert.Equal(new[] { MindsetJournalAchievements.FourTimesInOneDay }, achievements.CheckAchievements(sessions).ToArray());
            Assert.True(stored[MindsetJournalAchievements.FourTimesInOneDay]);
            // The same sessions checked again yield nothing, because the shared dictionary already
            // marks the award as earned.
            Assert.Empty(achievements.CheckAchievements(sessions).ToArray());
        }
    }

    public class ThinkGearAchievementTests
    {
        /// <summary>
        /// Builds count identical samples with perfect signal (PoorSignal 0).
        /// </summary>
        private static List<EsenseEventArgs> Window(int count, int attention, int meditation)
        {
            return Enumerable.Range(0, count).Select(i => new EsenseEventArgs(1) { Attention = attention, Meditation = meditation, PoorSignal = 0 }).ToList();
        }

        private static Dictionary<StandardAchievements, bool> NoneEarned()
        {
            return new Dictionary<StandardAchievements, bool>
            {
                { StandardAchievements.Warning, false },
                { StandardAchievements.SustainedAttention, false },
                { StandardAchievements.SustainedMeditation, false }
            };
        }

        [Fact]
        public void SevenHighSamplesEarnTheSustainedAwards()
        {
            // Six samples, even at 100, earn nothing; seven are needed.
            Assert.Empty(new ThinkGearAchievements(NoneEarned()).CheckAchievements(Window(6, 100, 100)));
            // The limit is 70 inclusive: attention 69 misses and meditation 70 earns.
            Assert.Equal(new[] { StandardAchievements.SustainedMeditation }, new ThinkGearAchievements(NoneEarned()).CheckAchievements(Window(7, 69, 70)).ToArray());

            List<EsenseEventArgs> oneLow = Window(7, 90, 90);
            // One meditation sample at 69 inside the seven breaks only the meditation run.
            oneLow[3].Meditation = 69;
            Dictionary<StandardAchievements, bool> stored = NoneEarned();
            ThinkGearAchievements achievements = new ThinkGearAchievements(stored);
            Assert.Equal(new[] { StandardAchievements.SustainedAttention }, achievements.CheckAchievements(oneLow).ToArray());
            Assert.True(stored[StandardAchievements.SustainedAttention]);
            // The same checker can still earn the other award later, and then nothing more.
            // Good-signal samples never set Warning.
            Assert.Equal(new[] { StandardAchievements.SustainedMeditation }, achievements.CheckAchievements(Window(7, 100, 100)).ToArray());
            Assert.Empty(achievements.CheckAchievements(Window(7, 100, 100)));
            Assert.False(stored[StandardAchievements.Warning]);
        }

        [Fact]
        public void EveryAwardHasANameAndDescription()
        {
            foreach (StandardAchievements a in new[] { StandardAchievements.Warning, StandardAchievements.SustainedAttention, StandardAchievements.SustainedMeditation })
            {
                Assert.False(string.IsNullOrEmpty(ThinkGearAchievements.GetAchievementName(a)));
                Assert.NotEqual(ThinkGearAchievements.GetAchievementName(a), ThinkGearAchievements.GetAchievementDescription(a));
            }
            Assert.Equal("Created 10 Memos", JournalAchievements.GetAchievementName(MindsetJournalAchievements.CreatedTenMemos));
        }
    }

    /// <summary>
    /// Inherits a private temporary journal folder from JournalFolder.
    /// </summary>
    public class StoredAchievementTests : JournalFolder
    {
        [Fact]
        public void AwardsOnlySwitchOnAndSurviveARestart()
        {
            Persistence p = Start();
            Guid user = AddAndSelect(p, "Alice");
            Assert.False(p.AchievementDictionary[StandardAchievements.SustainedAttention]);

            p.AddAchievement(StandardAchievements.SustainedAttention);
            // A false entry in AddAchievements leaves an earned award earned; only true values
            // switch awards on.
            p.AddAchievements(new Dictionary<StandardAchievements, bool>
            {
                { StandardAchievements.SustainedAttention, false },
                { StandardAchievements.SustainedMeditation, true }
            });
            p.AddAchievement(MindsetJournalAchievements.CreatedTenMemos);
            p.Save();

            // A second Persistence on the same folder reads what Save wrote, standing in for a
            // program restart.
            Persistence restarted = Start();
            restarted.SelectUser(user);
            Assert.True(restarted.AchievementDictionary[StandardAchievements.SustainedAttention]);
            Assert.True(restarted.AchievementDictionary[StandardAchievements.SustainedMeditation]);
            Assert.False(restarted.AchievementDictionary[StandardAchievements.Warning]);
            Assert.True(restarted.JournalAchievementDictionary[MindsetJournalAchievements.CreatedTenMemos]);
            Assert.False(restarted.JournalAchievementDictionary[MindsetJournalAchievements.FiveMinuteSession]);
        }

        [Fact]
        public void MindsetUsed24HoursNeedsMoreThanADay()
        {
            Persistence p = Start();
            AddAndSelect(p, "Alice");
            DateTime start = new DateTime(2026, 3, 1, 0, 0, 0, DateTimeKind.Utc);
            // Two sessions of 12 hours each, 24 hours in total, do not set the flag. One more
            // second does, so strictly more than 24 hours is needed.
            for (int i = 0; i < 2; i++)
                p.AddNewSession(new List<int> { 1, 2 }, new List<int> { 1, 2 }, new List<DateTime> { start, start.AddHours(12) });
            Assert.False(p.MindsetUsed24Hours);

            p.AddNewSession(new List<int> { 1, 2 }, new List<int> { 1, 2 }, new List<DateTime> { start, start.AddSeconds(1) });
            Assert.True(p.MindsetUsed24Hours);
        }
    }
}
