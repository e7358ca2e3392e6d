/*
 * Checks Statistics against hand-worked results for one and two series, including the cases where
 * a result is undefined. Also checks that ResourceHelper lists resource-class strings and finds
 * neutral cultures.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Alchemy.Helpers;
using BrainYogaJournal.Localization;
using Xunit;

namespace BrainYogaJournal.Tests
{
    public class StatisticsTests
    {
        /// <summary>
        /// The mean is 40/8 = 5, and squared deviations sum to 32, giving population SD 2. Fourth
        /// powers sum to 356, and 356/8/16 − 3 = −0.21875, the excess kurtosis.
        /// </summary>
        private static readonly List<int> values = new List<int> { 2, 4, 4, 4, 5, 5, 7, 9 };

        [Fact]
        public void SingleSeriesStatisticsMatchKnownResults()
        {
            Assert.Equal(5f, Statistics.Average(values), 4);
            Assert.Equal(2f, Statistics.StdDev(values), 4);
            Assert.Equal(-0.21875f, Statistics.Kurtosis(values), 4);
            // The results fit a prior of 40 weighted as 30 samples: (30×40 + 200)/(30 + 2) =
            // 43.75. An empty list leaves the prior, 40.
            Assert.Equal(43.75f, Statistics.Bayesian(new List<int> { 100, 100 }, 40, 30), 4);
            Assert.Equal(40f, Statistics.Bayesian(new List<int>(), 40, 30), 4);
            // The results fit a weight of 20 on the first value and 40 on the last: (0×20 +
            // 100×40)/60 ≈ 66.67. Equal weights give the plain mean, 50.
            Assert.Equal(66.6667f, Statistics.WeightedAverage(new List<int> { 0, 100 }, 20, 40), 3);
            Assert.Equal(50f, Statistics.WeightedAverage(new List<int> { 0, 50, 100 }, 30, 30), 4);
        }

        [Fact]
        public void PairStatisticsMatchKnownResults()
        {
            List<int> rising = new List<int> { 1, 2, 3 };
            Assert.Equal(1f, Statistics.Pearson(rising, new List<int> { 2, 4, 6 }).Value, 4);
            Assert.Equal(-1f, Statistics.Pearson(rising, new List<int> { 3, 2, 1 }).Value, 4);
            // The means are 2 and 4, and the products of deviations sum to 2 + 0 + 2 = 4. Dividing
            // by n = 3 gives 4/3.
            Assert.Equal(4f / 3, Statistics.Covariance(rising, new List<int> { 2, 4, 6 }).Value, 4);
        }

        [Fact]
        public void UndefinedCasesGiveNullOrZero()
        {
            // A constant series, unequal lengths, or empty lists give null rather than a number.
            // Kurtosis of a constant series and the average of an empty list give 0.
            Assert.Null(Statistics.Pearson(new List<int> { 5, 5, 5 }, new List<int> { 1, 2, 3 }));
            Assert.Null(Statistics.Pearson(new List<int> { 1, 2 }, new List<int> { 1, 2, 3 }));
            Assert.Null(Statistics.Covariance(new List<int>(), new List<int>()));
            Assert.Equal(0f, Statistics.Kurtosis(new List<int> { 7, 7, 7 }));
            Assert.Equal(0f, Statistics.Average(new List<int>()));
        }
    }

    public class ResourceTests
    {
        [Fact]
        public void ResourceClassesListTheirStringsInOrder()
        {
            Dictionary<string, string> languages = ResourceHelper.GetRecourceStrings(new SupportedLanguages());
            // Keys are the property names, and values are culture names that CultureInfo accepts.
            // The order is the one expected from the resource class.
            Assert.Equal(new[] { "en_US", "ko", "zh_Hans", "zh_Hant" }, languages.Keys);
            Assert.Equal(new[] { "en-US", "ko", "zh-Hans", "zh-Hant" }, languages.Values.Select(v => new CultureInfo(v).Name));
            Assert.Equal(15, ResourceHelper.GetRecourceStrings(new MeditationTips()).Count);
            // Theme4 is not among the supported themes.
            Assert.Equal(new[] { "Theme1", "Theme2", "Theme3", "Theme5", "Theme6", "Theme7" }, ResourceHelper.GetRecourceStrings(new SupportedThemes()).Keys);
            Assert.All(ResourceHelper.GetRecourceStrings(new AppStrings()).Values, v => Assert.False(string.IsNullOrEmpty(v)));
        }

        [Fact]
        public void NeutralCultureIsTheLanguageOfASpecificCulture()
        {
            Assert.Equal("ko", ResourceHelper.GetNeutralCulture(new CultureInfo("ko-KR")).Name);
            Assert.Equal("en", ResourceHelper.GetNeutralCulture(new CultureInfo("en-US")).Name);
            Assert.Equal("zh-Hans", ResourceHelper.GetNeutralCulture(new CultureInfo("zh-Hans")).Name);
        }
    }
}
