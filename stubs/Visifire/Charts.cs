// Stand-in for the Visifire charting library (Visifire.Charts), which no package registry serves.
// It holds what the journal sets on a chart (titles, axes, series and their points) so that the
// program's code runs, but it draws nothing: the real library is the renderer.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Visifire.Charts
{
    public enum RenderAs
    {
        Line,
        Spline,
        Column,
        Pie
    }

    public enum AxisTypes
    {
        Primary,
        Secondary
    }

    public class Chart : Control
    {
        public Chart()
        {
            AxesX = new ObservableCollection<Axis>();
            AxesY = new ObservableCollection<Axis>();
            Series = new ObservableCollection<DataSeries>();
            Titles = new ObservableCollection<Title>();
        }

        public ObservableCollection<Axis> AxesX { get; private set; }
        public ObservableCollection<Axis> AxesY { get; private set; }
        public ObservableCollection<DataSeries> Series { get; private set; }
        public ObservableCollection<Title> Titles { get; private set; }
        public bool ScrollingEnabled { get; set; }
        public bool AnimatedUpdate { get; set; }
        public bool AnimationEnabled { get; set; }
    }

    public class Title
    {
        public string Text { get; set; }
        public Brush FontColor { get; set; }
    }

    public class AxisLabels
    {
        public Brush FontColor { get; set; }
    }

    public class Axis
    {
        public string Title { get; set; }
        public Brush TitleFontColor { get; set; }
        public Brush LineColor { get; set; }
        public AxisLabels AxisLabels { get; set; }
        public double? AxisMinimum { get; set; }
        public double? AxisMaximum { get; set; }
        public double? Interval { get; set; }

        /// <summary>
        /// The maximum the axis shows; with nothing drawn, the one it was given.
        /// </summary>
        public double ActualAxisMaximum
        {
            // An unset AxisMaximum gives 0 in this stub, whereas Visifire reports the maximum it
            // worked out when laying out the axis from the data.
            get { return AxisMaximum.GetValueOrDefault(); }
        }
    }

    public class DataPoint
    {
        public object XValue { get; set; }
        public double YValue { get; set; }
        public string AxisXLabel { get; set; }
        public string LabelText { get; set; }
        public Brush Color { get; set; }
    }

    public class DataPointCollection : ObservableCollection<DataPoint>
    {
    }

    public class DataSeries
    {
        public DataSeries()
        {
            DataPoints = new DataPointCollection();
            Enabled = true;
            ShowInLegend = true;
        }

        public string Name { get; set; }
        public DataPointCollection DataPoints { get; private set; }
        public RenderAs RenderAs { get; set; }
        public AxisTypes AxisYType { get; set; }
        public Brush Color { get; set; }
        public bool Enabled { get; set; }
        public bool ShowInLegend { get; set; }
        public bool LightingEnabled { get; set; }
        public bool LabelLineEnabled { get; set; }
        public bool Bevel { get; set; }
        public double LineThickness { get; set; }
        public Thickness BorderThickness { get; set; }
        public CornerRadius RadiusX { get; set; }
        public CornerRadius RadiusY { get; set; }
    }
}
