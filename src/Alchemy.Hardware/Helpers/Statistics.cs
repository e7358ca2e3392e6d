using System;
using System.Collections.Generic;
using System.Linq;

namespace Alchemy.Helpers
{
    /// <summary>
    /// Population statistics of a session's readings. An empty list, or one without variance where
    /// the result divides by it, gives 0.
    /// </summary>
    public static class Statistics
    {
        public static float Average(List<int> values)
        {
            return values.Count == 0 ? 0 : (float)values.Average();
        }

        public static float StdDev(List<int> values)
        {
            return (float)Math.Sqrt(CentralMoment(values, 2));
        }

        /// <summary>
        /// Excess kurtosis: the fourth central moment over the squared variance, less 3.
        /// </summary>
        public static float Kurtosis(List<int> values)
        {
            double variance = CentralMoment(values, 2);
            return variance == 0 ? 0 : (float)(CentralMoment(values, 4) / (variance * variance) - 3);
        }

        /// <summary>
        /// The average taken as if priorCount more readings of priorAverage had been seen, so a
        /// short session is pulled toward priorAverage: (priorAverage * priorCount + sum) /
        /// (priorCount + count).
        /// </summary>
        public static float Bayesian(List<int> values, int priorAverage, int priorCount)
        {
            return (float)(((double)priorAverage * priorCount + values.Sum()) / (priorCount + values.Count));
        }

        /// <summary>
        /// The average with weights rising evenly from firstWeight on the first reading to
        /// lastWeight on the last, so later readings count more.
        /// </summary>
        public static float WeightedAverage(List<int> values, int firstWeight, int lastWeight)
        {
            double sum = 0, weights = 0;
            for (int i = 0; i < values.Count; i++)
            {
                double weight = values.Count == 1 ? firstWeight : firstWeight + (double)(lastWeight - firstWeight) * i / (values.Count - 1);
                sum += weight * values[i];
                weights += weight;
            }
            return weights == 0 ? 0 : (float)(sum / weights);
        }

        /// <summary>
        /// Null when the lists differ in length, are empty, or either has no variance.
        /// </summary>
        public static float? Pearson(List<int> first, List<int> second)
        {
            float? covariance = Covariance(first, second);
            double deviations = Math.Sqrt(CentralMoment(first, 2) * CentralMoment(second, 2));
            if (covariance == null || deviations == 0)
                return null;
            return (float)(covariance.Value / deviations);
        }

        /// <summary>
        /// Null when the lists differ in length or are empty.
        /// </summary>
        public static float? Covariance(List<int> first, List<int> second)
        {
            if (first.Count != second.Count || first.Count == 0)
                return null;
            double firstAverage = first.Average(), secondAverage = second.Average();
            double sum = 0;
            for (int i = 0; i < first.Count; i++)
                sum += (first[i] - firstAverage) * (second[i] - secondAverage);
            return (float)(sum / first.Count);
        }

        private static double CentralMoment(List<int> values, int power)
        {
            if (values.Count == 0)
                return 0;
            double average = values.Average();
            return values.Sum(v => Math.Pow(v - average, power)) / values.Count;
        }
    }
}
