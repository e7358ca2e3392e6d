using System;

namespace Alchemy.Helpers
{
    public static class NumericHelper
    {
        /// <summary>
        /// Differences smaller than this count as equal, so rounding noise does not decide a
        /// comparison.
        /// </summary>
        private const double tolerance = 1e-9;

        /// <summary>
        /// -1 when a is less than b, 1 when it is greater, 0 when they are equal within tolerance.
        /// </summary>
        public static int CompareDouble(double a, double b)
        {
            if (Math.Abs(a - b) < tolerance)
                return 0;
            return a < b ? -1 : 1;
        }
    }
}
