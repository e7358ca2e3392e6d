/*
 * Holds a chart's visible world bounds, fixed at construction, and derives each span as max minus
 * min. For example, xMin 2 and xMax 10 give X_RANGE 8.
 */
namespace Alchemy.Helpers
{
    /// <summary>
    /// The world rectangle that a chart shows, with its ranges.
    /// </summary>
    public class ViewPort
    {
        /// <summary>
        /// Nothing here checks the order of the bounds: swapped bounds give a negative range, and
        /// equal bounds give 0.
        /// </summary>
        public ViewPort(double xMin, double xMax, double yMin, double yMax)
        {
            X_MIN = xMin;
            X_MAX = xMax;
            Y_MIN = yMin;
            Y_MAX = yMax;
        }

        public double X_MIN { get; private set; }
        public double X_MAX { get; private set; }
        public double Y_MIN { get; private set; }
        public double Y_MAX { get; private set; }

        public double X_RANGE
        {
            get { return X_MAX - X_MIN; }
        }

        public double Y_RANGE
        {
            get { return Y_MAX - Y_MIN; }
        }
    }
}
