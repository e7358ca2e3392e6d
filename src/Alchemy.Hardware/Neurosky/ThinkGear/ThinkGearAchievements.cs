using System.Collections.Generic;
using System.Linq;

namespace Alchemy.Hardware.Neurosky.ThinkGear
{
    public enum StandardAchievements
    {
        Warning,
        SustainedAttention,
        SustainedMeditation
    }

    /// <summary>
    /// Awards earned from the recorder's live readings. Once an award is true it is never checked
    /// again; Warning is granted by the journal, not here.
    /// </summary>
    public class ThinkGearAchievements
    {
        /// <summary>
        /// Returns an empty string for any value outside the enum.
        /// </summary>
        public static string GetAchievementDescription(StandardAchievements sa)
        {
            switch (sa)
            {
                case StandardAchievements.Warning:
                    return ThinkGearAchievementsLocalization.WarningDescription;
                case StandardAchievements.SustainedAttention:
                    return ThinkGearAchievementsLocalization.SustainedAttentionDescription;
                case StandardAchievements.SustainedMeditation:
                    return ThinkGearAchievementsLocalization.SustainedMeditationDescription;
            }

            return "";
        }
        public static string GetAchievementName(StandardAchievements sa)
        {
            switch (sa)
            {
                case StandardAchievements.Warning:
                    return ThinkGearAchievementsLocalization.Warning;
                case StandardAchievements.SustainedAttention:
                    return ThinkGearAchievementsLocalization.SustainedAttention;
                case StandardAchievements.SustainedMeditation:
                    return ThinkGearAchievementsLocalization.SustainedMeditation;
            }

            return "";
        }

        /// <summary>
        /// The caller's instance, updated in place; it must hold a key for every award checked.
        /// </summary>
        public Dictionary<StandardAchievements, bool> achievementDictionary;

        /// <summary>
        /// The number of samples, and the reading that each of them must reach, for a sustained
        /// award.
        /// </summary>
        private int sustainedSamplesLimit = 7;
        private int sustainedLevelLimit = 70;

        public ThinkGearAchievements(Dictionary<StandardAchievements, bool> _achievementDictionary)
        {
            achievementDictionary = _achievementDictionary;
        }

        /// <summary>
        /// Returns only the awards earned in this call, from the window of the latest samples.
        /// </summary>
        public List<StandardAchievements> CheckAchievements(List<EsenseEventArgs> samples)
        {
            List<StandardAchievements> newAwardsList = new List<StandardAchievements>();
            bool windowFull = samples.Count >= sustainedSamplesLimit;

            if (!achievementDictionary[StandardAchievements.SustainedAttention] && windowFull && samples.All(s => s.Attention >= sustainedLevelLimit))
            {
                achievementDictionary[StandardAchievements.SustainedAttention] = true;
                newAwardsList.Add(StandardAchievements.SustainedAttention);
            }

            if (!achievementDictionary[StandardAchievements.SustainedMeditation] && windowFull && samples.All(s => s.Meditation >= sustainedLevelLimit))
            {
                achievementDictionary[StandardAchievements.SustainedMeditation] = true;
                newAwardsList.Add(StandardAchievements.SustainedMeditation);
            }

            return newAwardsList;
        }
    }
}
