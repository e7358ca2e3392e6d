/*
 * A dialog that charts one eSense channel, attention or meditation, of a stored session with
 * Visifire. The two-argument constructor stores the session and the channel. It then adds a pie of
 * the four range buckets to grid row 0 and a 100-column distribution to row 1. Both chart builders
 * read the session through GetQuartile and GetHistogram, which choose arrays by channel, and
 * GetEsenseType gives the localized label used in titles. The parameterless constructor only loads
 * the markup and leaves the session null. OK and Cancel just set DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using Visifire.Charts;
using Alchemy.Hardware.Neurosky.ThinkGear;
using PersistenceLayer;
using System.Windows.Media;
using BrainYogaJournal.Localization;

namespace BrainYogaJournal
{
    public partial class SessionProfile : ChildWindow
    {
        /// <summary>
        /// The session whose arrays are charted; it is only set by the two-argument constructor.
        /// </summary>
        private SessionData data;
        private EsenseType esenseType;

        public SessionProfile()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so LayoutRoot exists before the
        /// charts are added to it.
        /// </summary>
        public SessionProfile(SessionData _data, EsenseType _esenseType) : this()
        {
            data = _data;
            esenseType = _esenseType;

            Chart c = CreateQuartile();
            LayoutRoot.Children.Add(c);
            Grid.SetRow(c, 0);

            c = CreateHistogram();
            LayoutRoot.Children.Add(c);
            Grid.SetRow(c, 1);

            // The channel label is put in front of the title from the markup; for an unrecognised
            // channel the label is empty, so the title just gains a leading space.
            Title = GetEsenseType() + " " + Title;
            
            MouseRightButtonDown += (sender, args) => args.Handled = true;
        }

        #region Charting Methods

        /// <summary>
        /// Builds a column chart with one column per value from 0 to 99, with the height taken from
        /// the channel's histogram array.
        /// </summary>
        private Chart CreateHistogram()
        {
            string esense = GetEsenseType();
            int[] aDistribution = GetHistogram();
            Chart chart = new Chart();

            chart.HorizontalAlignment = HorizontalAlignment.Stretch;
            chart.VerticalAlignment = VerticalAlignment.Stretch;

            //Give the chart a title
            Visifire.Charts.Title chartTitle = new Visifire.Charts.Title();

            chartTitle.Text = AppStrings.DistributionChartTitle + " " + esense;

            chart.Titles.Add(chartTitle);

            //Set up the x-axis
            Axis xAxis = new Axis();

            xAxis.Title = esense + " " + AppStrings.DistributionXAxis;
            // Gridlines and labels every 10, over the range 1 to 100.
            xAxis.Interval = 10;
            xAxis.AxisMaximum = 100;
            xAxis.AxisMinimum = 1;
            chart.AxesX.Add(xAxis);

            //Set up the y-axis
            Axis yAxis = new Axis();
            yAxis.Title = AppStrings.DistributionYAxis;
            chart.AxesY.Add(yAxis);

            //Create the Data Series
            DataSeries dataSeries = new DataSeries();
            dataSeries.RenderAs = RenderAs.Column;

            //Display each data point
            for (int i = 0; i < 100; i++)
            {
                // This local shadows the data field, so inside the loop data means the new point
                // and not the session.
                DataPoint data = new DataPoint();
                data.AxisXLabel = i.ToString();
                data.YValue = aDistribution[i];
                dataSeries.DataPoints.Add(data);
            }

            chart.Series.Add(dataSeries); //Add the series
            // With scrolling off, all 100 columns are squeezed into the chart's width instead of
            // spreading into a scrollable plot area.
            chart.ScrollingEnabled = false;

            return chart;
        }

        /// <summary>
        /// Builds a pie with four slices, one per value range, taken from the channel's quartile
        /// array.
        /// </summary>
        private Chart CreateQuartile()
        {
            string esense = GetEsenseType();
            int[] quartileArray = GetQuartile();
            Chart chart = new Chart();

            chart.HorizontalAlignment = HorizontalAlignment.Stretch;
            chart.VerticalAlignment = VerticalAlignment.Stretch;

            //Give the chart a title
            Visifire.Charts.Title chartTitle = new Visifire.Charts.Title();

            chartTitle.Text = AppStrings.PieChartTitle + " " + esense;

            chart.Titles.Add(chartTitle);

            //Set up the x-axis
            Axis xAxis = new Axis();
            xAxis.Title = AppStrings.PieChartXAxis;
            chart.AxesX.Add(xAxis);

            //Set up the y-axis
            Axis yAxis = new Axis();
            yAxis.Title = esense + " " + AppStrings.PieChartYAxis;
            chart.AxesY.Add(yAxis);

           

            //Create the Data Series
            DataSeries dataSeries = new DataSeries();
            dataSeries.RenderAs = RenderAs.Pie;
            dataSeries.AxisYType = AxisTypes.Primary;

            // The labels and brushes are parallel arrays indexed by the same i as quartileArray,
            // so all three need at least four entries in the same bucket order.
            string[] rangeLabels = { "0 - 25", "25 - 50", "50 - 75", "75 - 100" };
            Brush[] colorBrushes = { new SolidColorBrush(Color.FromArgb(255, 189, 59, 54)), 
                                                 new SolidColorBrush(Color.FromArgb(255, 247, 202, 74)), 
                                                 new SolidColorBrush(Color.FromArgb(255, 149, 188, 70)), 
                                                 new SolidColorBrush(Color.FromArgb(255, 65, 130, 210))
                                               };

            for (int i = 0; i <= 3; i++)
            {
                DataPoint dataPoint = new DataPoint();
                // Visifire replaces #Percentage with the slice's share of the total, followed by a
                // literal percent sign. For example, bucket values 10, 20, 30 and 40 are labelled
                // 10%, 20%, 30% and 40%.
                dataPoint.LabelText = "#Percentage%";
                dataPoint.Color = colorBrushes[i];
                dataPoint.AxisXLabel = rangeLabels[i];
                dataPoint.YValue = quartileArray[i];
                dataSeries.DataPoints.Add(dataPoint);
            }

            chart.Series.Add(dataSeries); //Add the series

            return chart;
        }

        /// <summary>
        /// Returns the localized channel label, or an empty string for any channel other than
        /// attention or meditation.
        /// </summary>
        private string GetEsenseType()
        {
            string strEsenseType = "";

            switch (esenseType)
            {
                case EsenseType.Attention:
                    strEsenseType = AppStrings.attentionSeriesLabel;
                    break;
                case EsenseType.Meditation:
                    strEsenseType = AppStrings.meditationSeriesLabel;
                    break;
            }

            return strEsenseType;
        }

        /// <summary>
        /// Gets the quartile to display depending on what esense type is being visualized
        /// </summary>
        /// <returns>int[] array of quartiles</returns>
        private int[] GetQuartile()
        {
            // This four-zero array is returned only for an unrecognised channel; otherwise the
            // session's own array reference is returned.
            int[] quartile = new int[4];

            switch (esenseType)
            {
                case EsenseType.Attention:
                    quartile = data.AttentionQuartile;
                    break;
                case EsenseType.Meditation:
                    quartile = data.MeditationQuartile;
                    break;
            }

            return quartile;
        }

        /// <summary>
        /// Gets the histogram to display depending on what esense type is being visualized
        /// </summary>
        /// <returns>array of histogram values</returns>
        private int[] GetHistogram()
        {
            // This 101-zero array is the fallback for an unrecognised channel; a recognised
            // channel returns the session's histogram array as it is.
            int[] histogram = new int[101];

            switch (esenseType)
            {
                case EsenseType.Attention:
                    histogram = data.AttentionHistogram;
                    break;
                case EsenseType.Meditation:
                    histogram = data.MeditationHistogram;
                    break;
            }

            return histogram;
        }

        #endregion Charting Methods

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
