/*
 * Runs Persistence against a fresh temporary folder, reloading it with a new instance to prove
 * what Save wrote. Covers the first-run sample user, adding and removing users and their files,
 * and the handling of corrupt files. Also covers recorded sessions with their derived statistics,
 * and memo editing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrainYogaJournal.Localization.SampleUsers;
using PersistenceLayer;
using Xunit;

namespace BrainYogaJournal.Tests
{
    /// <summary>
    /// Each test keeps its journal in a folder of its own, which is deleted afterwards.
    /// </summary>
    public class JournalFolder : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name keeps tests that run in parallel out of each other's files.
        /// </summary>
        protected readonly string folder = Path.Combine(Path.GetTempPath(), "journal-" + Guid.NewGuid());

        /// <summary>
        /// A Persistence on the folder, started as the program starts it.
        /// </summary>
        protected Persistence Start()
        {
            // FileDirectory has to be set before InitializePersistance, which reads and creates
            // files there.
            Persistence p = new Persistence { FileDirectory = folder };
            p.InitializePersistance();
            return p;
        }

        /// <summary>
        /// Adds a user and selects it, as the sign-in window does.
        /// </summary>
        protected Guid AddAndSelect(Persistence p, string name)
        {
            p.AddUser(name);
            // First throws if AddUser added no user with that name.
            Guid id = p.Users.First(u => u.Name == name).Id;
            p.SelectUser(id);
            return id;
        }

        public void Dispose()
        {
            // The existence check covers tests that end before any file is written. The recursive
            // delete also removes the per-user files.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
    }

    public class PersistenceTests : JournalFolder
    {
        [Fact]
        public void FirstRunCreatesTheSampleUserOnce()
        {
            Persistence p = Start();

            // A first run creates only the sample user and selects no one, so CurrentUser is
            // Guid.Empty.
            User zenMaster = Assert.Single(p.Users);
            Assert.Equal(SampleUsers.ZenMasterUser, zenMaster.Name);
            Assert.Equal("Zen Master", zenMaster.Name);
            Assert.True(zenMaster.IsSampleUser);
            Assert.Equal(Guid.Empty, p.CurrentUser);

            // A second start on the same folder does not add the sample user again.
            Persistence restarted = Start();
            Assert.Single(restarted.Users);
            restarted.SelectUser(restarted.Users[0].Id);
            Assert.True(restarted.Users[0].IsSampleUser);
            SessionList all = restarted.ReturnAll();
            Assert.Equal(25, all.UserData.Count);
            Assert.Equal(25, all.SessionData.Count);
            Assert.Equal(25, all.MemosData.Count);
            // Every sample session lasts 299 seconds, one second short of five minutes.
            Assert.All(all.UserData, s => Assert.Equal(TimeSpan.FromSeconds(299), s.SessionLength));
            Assert.All(all.MemosData, m => Assert.False(string.IsNullOrEmpty(m.Text)));
            Assert.All(restarted.JournalAchievementDictionary.Values, Assert.True);
            Assert.Equal(3, restarted.AchievementDictionary.Count);
        }

        [Fact]
        public void UsersKeepThemeAndLanguageAndLoseTheirFilesOnRemoval()
        {
            Persistence p = Start();
            Guid alice = AddAndSelect(p, "Alice");
            p.AddUser("Bob");
            Guid bob = p.Users.First(u => u.Name == "Bob").Id;
            p.ChangeUserThemeAndLanguage(alice, "Theme2", "ko");
            p.ChangeUserTheme(bob, "Theme7");
            p.ChangeUserLanguage(bob, "zh-Hans");
            Guid session = p.AddNewSession(new List<int> { 50 }, new List<int> { 60 }, new List<DateTime> { DateTime.UtcNow });
            p.CreateOrEditMemo("calm", DateTime.UtcNow.Date);
            p.Save();
            // Files are named per user for the profile and memos, and per session for session
            // data.
            string[] aliceFiles = { "data_" + alice + ".xml", "memodata_" + alice + ".xml", "sessiondata_" + session + ".xml" };
            Assert.All(aliceFiles, f => Assert.True(File.Exists(Path.Combine(folder, f))));

            Persistence restarted = Start();
            Assert.Equal("Theme2", restarted.GetUserTheme(alice));
            Assert.Equal("ko", restarted.GetUserLanguage(alice));
            Assert.Equal("Theme7", restarted.GetUserTheme(bob));
            Assert.Equal("zh-Hans", restarted.GetUserLanguage(bob));
            // An unknown user id gives a null theme.
            Assert.Null(restarted.GetUserTheme(Guid.NewGuid()));

            // Removing a user by name also deletes its three files, while the other users survive
            // a reload.
            restarted.RemoveUser("Alice");
            Assert.All(aliceFiles, f => Assert.False(File.Exists(Path.Combine(folder, f))));
            Assert.Equal(new[] { SampleUsers.ZenMasterUser, "Bob" }, Start().Users.Select(u => u.Name));

            Persistence cleared = Start();
            cleared.SelectUser(bob);
            cleared.DeleteAllUsers();
            Assert.DoesNotContain(Start().Users, u => u.Id == bob);
        }

        [Fact]
        public void UnreadableFilesAreReportedAndNotReplaced()
        {
            Persistence p = Start();
            Guid user = AddAndSelect(p, "Alice");
            p.Save();
            // Each per-user file is corrupted in turn and then restored. Each SelectUser failure
            // therefore comes from that one file, surfacing as XmlSerializer's
            // InvalidOperationException.
            foreach (string name in new[] { "data_" + user + ".xml", "memodata_" + user + ".xml" })
            {
                string file = Path.Combine(folder, name);
                string kept = File.ReadAllText(file);
                File.WriteAllText(file, "not xml");
                Assert.Throws<InvalidOperationException>(() => Start().SelectUser(user));
                File.WriteAllText(file, kept);
            }

            string userFile = Path.Combine(folder, "userdata.xml");
            File.WriteAllText(userFile, "not xml");
            // A corrupt user list stops Start with the same exception and leaves the file's text
            // as it was.
            Assert.Throws<InvalidOperationException>(() => Start());
            Assert.Equal("not xml", File.ReadAllText(userFile));
        }

        [Fact]
        public void RecordedSessionIsReadBackByDateAndById()
        {
            Persistence p = Start();
            Guid user = AddAndSelect(p, "Alice");
            DateTime start = new DateTime(2026, 3, 10, 9, 0, 0, DateTimeKind.Utc);
            // Attention pairs sit on each side of 25, 50 and 75, which puts two values in each
            // quartile.
            List<int> attention = new List<int> { 0, 25, 26, 50, 51, 75, 76, 100 };
            List<int> meditation = new List<int> { 100, 90, 80, 70, 60, 50, 40, 30 };
            List<DateTime> times = attention.Select((a, i) => start.AddSeconds(i * 10)).ToList();

            // Seven times for eight readings are refused, returning Guid.Empty and recording
            // nothing.
            Assert.Equal(Guid.Empty, p.AddNewSession(attention, meditation, times.Take(7).ToList()));
            Guid id = p.AddNewSession(attention, meditation, times);
            p.Save();

            Persistence restarted = Start();
            restarted.SelectUser(user);
            SessionList byId = restarted.ReturnSessionByID(id);
            GlobalPersistence session = Assert.Single(byId.UserData);
            // The length is the last time minus the first: 7 × 10 s = 70 s.
            Assert.Equal(TimeSpan.FromSeconds(70), session.SessionLength);
            Assert.Equal(start, session.SessionStart);
            // Attention sums to 403, and 403/8 = 50.375. Meditation sums to 520, and 520/8 = 65.
            Assert.Equal(50.375f, session.AttentionData.Average, 3);
            Assert.Equal(65f, session.MeditationData.Average, 3);
            // Attention rises while meditation falls, so the correlation comes out strongly
            // negative.
            Assert.True(session.Correlation.Correlation < -0.9f);

            SessionData data = Assert.Single(byId.SessionData);
            // One bin for each value from 0 to 100, which makes 101 bins.
            Assert.Equal(101, data.AttentionHistogram.Length);
            Assert.Equal(1, data.AttentionHistogram[100]);
            Assert.Equal(0, data.AttentionHistogram[99]);
            Assert.Equal(new[] { 2, 2, 2, 2 }, data.AttentionQuartile);
            // Meditation gives none ≤25, three in 26–50 (50, 40, 30), two in 51–75 (70, 60) and
            // three in 76–100.
            Assert.Equal(new[] { 0, 3, 2, 3 }, data.MeditationQuartile);

            // The date is given in local time, and a session only shows up on its own day.
            SessionList byDate = restarted.ReturnAllFromDate(start.ToLocalTime());
            Assert.Equal(id, Assert.Single(byDate.UserData).Id);
            Assert.Empty(restarted.ReturnAllFromDate(start.AddDays(1).ToLocalTime()).UserData);
        }

        [Fact]
        public void MemosAreCreatedEditedAndKept()
        {
            Persistence p = Start();
            Guid user = AddAndSelect(p, "Alice");
            DateTime day = new DateTime(2026, 3, 10);
            p.CreateOrEditMemo("first", day);
            p.CreateOrEditMemo("second", day);
            // Empty text does not overwrite the memo: after the reload, the day still reads
            // "second".
            p.CreateOrEditMemo("", day);
            p.CreateOrEditMemo("other day", day.AddDays(1));
            Assert.Equal("", p.MemoDataString(day.AddDays(2)));
            p.Save();

            Persistence restarted = Start();
            restarted.SelectUser(user);
            Assert.Equal("second", restarted.MemoDataString(day));
            Assert.Equal(2, restarted.MemoData().Count);
            Assert.Single(restarted.ReturnMemoData(day, day));

            DateTime evening = day.AddDays(3).AddHours(18);
            // The count rises only from 2 to 3, so two memos on one date leave one memo, holding
            // the later text.
            restarted.AddNewMemo("noon", evening.AddHours(-6));
            restarted.AddNewMemo("evening", evening);
            Assert.Equal("evening", restarted.MemoDataString(evening.Date));
            Assert.Equal(3, restarted.MemoData().Count);
        }
    }
}
