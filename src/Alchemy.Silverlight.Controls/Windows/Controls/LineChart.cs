/*
 * Draws named line series in a templated Silverlight control, mapping world coordinates from a
 * viewport onto a graph canvas, with tick lines and value labels on two axis canvases.
 * OnApplyTemplate fetches the template parts. Loaded then wires the mouse and size handlers and
 * runs UpdateGraph, which viewport, tick and size changes also call. UpdateGraph rebuilds the
 * world-to-screen and screen-to-world matrices from the canvas's actual size, resizes and lays out
 * the tick lines and labels, then culls each series to the viewport and gives it the new
 * transform. Each series keeps its points in world units and leaves pixel scaling to its geometry
 * transform. A click toggles a tooltip showing the cursor's world coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Alchemy.Helpers;
using Alchemy.Windows.Controls;
using System.Collections;

namespace Alchemy.Windows.Controls
{
    /// <summary>
    /// Nothing is drawn until the template has been applied. UpdateGraph checks appliedTemplate,
    /// and the series methods use graphCanvas directly, so both need the template parts first.
    /// </summary>
    public class LineChart : Control
    {
        #region DataSeries private Nested Class
        /// <summary>
        /// One plotted line. Data holds every point in world units. The polyline segment holds the
        /// points kept by the last cull plus any added since. The geometry's transform maps them to
        /// pixels.
        /// </summary>
        private class DataSeries
        {
            #region Members
            /// <summary>
            /// The segment's point collection is the drawn subset of Data, rebuilt from scratch by
            /// CullX or CullY.
            /// </summary>
            private PolyLineSegment polyLineSegment = new PolyLineSegment();
            private PathFigure pathFigure = new PathFigure();
            private PathGeometry pathGeometry = new PathGeometry();
            private Path path = new Path();

            /// <summary>
            /// Insertion order is kept, and the polyline joins points in this order; they are not
            /// sorted by X or Y.
            /// </summary>
            private List<System.Windows.Point> Data;
            #endregion Members

            #region Properties
            public double StrokeThickness { get { return path.StrokeThickness; } set { path.StrokeThickness = value; } }
            public Brush Brush { get { return path.Stroke; } set { path.Stroke = value; } }
            public System.Windows.Point StartPoint { set { pathFigure.StartPoint = value; } }
            /// <summary>
            /// Set from the chart's world-to-screen matrix. Points stay in world units, and only
            /// this transform changes when the viewport or canvas size changes.
            /// </summary>
            public Transform PathTransform { get { return pathGeometry.Transform; } set { pathGeometry.Transform = value; } }
            /// <summary>
            /// Hiding collapses the path but keeps its points, and the series is still culled and
            /// transformed on each update.
            /// </summary>
            public bool IsVisible { get { return path.Visibility == Visibility.Visible; } set { path.Visibility = value ? Visibility.Visible : Visibility.Collapsed; } }
            /// <summary>
            /// AsReadOnly wraps the live list, so callers see later additions and removals but
            /// cannot change the list through the wrapper.
            /// </summary>
            public IList<System.Windows.Point> DataSet { get { return Data.AsReadOnly(); } }
            #endregion Properties

            /// <summary>
            /// Wires path to geometry to figure to segment once, so later changes only touch the
            /// point collection, start point and transform. The figure starts at the origin until
            /// the first point or a cull moves it.
            /// </summary>
            public DataSeries()
            {
                this.Data = new List<System.Windows.Point>();
                // Each new series starts red and one pixel wide until SetDataSeriesBrush or
                // SetDataSeriesThickness changes it.
                this.StrokeThickness = 1;
                this.Brush = new SolidColorBrush(Colors.Red);
                this.polyLineSegment.Points = new PointCollection();

                this.pathFigure.StartPoint = new System.Windows.Point(0, 0);
                this.pathFigure.Segments.Add(polyLineSegment);
                this.pathGeometry.Figures.Add(pathFigure);
                this.path.Data = pathGeometry;
                this.path.StrokeLineJoin = PenLineJoin.Round;
                this.path.Visibility = Visibility.Visible;
            }

            /// <summary>
            /// The chart adds this Path to graphCanvas; the series itself never touches the visual
            /// tree.
            /// </summary>
            public Path Path { get { return path; } }

            /// <summary>
            /// The point is appended to both lists, so it is drawn even outside the viewport until
            /// the next cull rebuilds the drawn set. The first drawn point also becomes the start
            /// point, as a cull would make it.
            /// </summary>
            public void AddPoint(System.Windows.Point p)
            {
                Data.Add(p);
                if (polyLineSegment.Points.Count == 0)
                {
                    pathFigure.StartPoint = p;
                }
                polyLineSegment.Points.Add(p);
            }

            /// <summary>
            /// List.Remove and PointCollection.Remove each drop only the first equal point. If the
            /// point was culled away, only Data changes. The figure's start point is left as it is.
            /// </summary>
            public void RemovePoint(System.Windows.Point p)
            {
                Data.Remove(p);
                polyLineSegment.Points.Remove(p);
            }

            /// <summary>
            /// Rebuilds the drawn set from all of Data, keeping points whose X lies within 5 world
            /// units beyond each viewport edge. For example, x_min 0 and x_max 100 keep X from -5
            /// to 105, so a point at 106 is dropped. Dropped points are skipped, not clipped:
            /// points at 50, 200 and 60 draw as a single segment from 50 to 60.
            /// </summary>
            public void CullX(double x_min, double x_max)
            {
                polyLineSegment.Points.Clear();
                foreach (var p in Data)
                {
                    if (p.X >= x_min - 5 && p.X <= x_max + 5)
                    {
                        polyLineSegment.Points.Add(p);
                    }
                }
                // The figure must start at the first drawn point. Otherwise the path would draw an
                // extra segment from the old start point to it.
                if (polyLineSegment.Points.Count > 0)
                {
                    pathFigure.StartPoint = polyLineSegment.Points[0];
                }
                else
                {
                    // With nothing in range, the figure falls back to the origin, as in the
                    // constructor, and has no segments to draw.
                    pathFigure.StartPoint = new Point(0, 0);
                }
            }

            /// <summary>
            /// Same scheme as CullX, testing each point's Y against the Y limits with the same
            /// 5-unit margin; points stay in Data order.
            /// </summary>
            public void CullY(double y_min, double y_max)
            {
                polyLineSegment.Points.Clear();
                foreach (var p in Data)
                {
                    if (p.Y >= y_min - 5 && p.Y <= y_max + 5)
                    {
                        polyLineSegment.Points.Add(p);
                    }
                }
                if (polyLineSegment.Points.Count > 0)
                {
                    pathFigure.StartPoint = polyLineSegment.Points[0];
                }
                else
                {
                    pathFigure.StartPoint = new Point(0, 0);
                }
            }
            /// <summary>
            /// Empties both lists. The figure's start point is not reset, but with no points there
            /// is nothing to draw from it.
            /// </summary>
            public void ClearDataSeries()
            {
                polyLineSegment.Points.Clear();
                Data.Clear();
            }
        }
        #endregion DataSeries private nested class

        #region Members
        /// <summary>
        /// This is the number of samples for a TextBlock with a known logical width
        /// that we use to to measure the size of a single character in terms of the
        /// given input font family, font size and format string. It doesn't matter
        /// what this number is, so long as it is absolutely uniform for the TextBlock
        /// that we use to sample the font data
        /// </summary>
        const double sampleNumber = 10000;
        /// <summary>
        /// Template parts set in OnApplyTemplate. They are null until then, or if the template
        /// lacks a part of that name and type.
        /// </summary>
        Canvas graphCanvas;
        Canvas canvasAxisX;
        Canvas canvasAxisY;
        TextBlock label_XAxis;
        TextBlock label_YAxis;

        /// <summary>
        /// Tick counts that fit the canvas, from the last tick update; they are 0 before the first
        /// UpdateGraph.
        /// </summary>
        int maxVerticalTicks;
        int maxHorizontalTicks;
        /// <summary>
        /// Requested tick counts capped by the matching maximum; the tick line and label lists are
        /// resized to these counts.
        /// </summary>
        int actualNumHorizontalTicks;
        int actualNumVerticalTicks;

        /// <summary>
        /// Set once OnApplyTemplate has run. Property callbacks can fire before that, and
        /// UpdateGraph does nothing until this is true.
        /// </summary>
        bool appliedTemplate = false;
        /// <summary>
        /// Both start as identity and are replaced with new MatrixTransform objects on each
        /// UpdateGraph. A series added before the first update therefore draws its world values as
        /// raw pixels until then.
        /// </summary>
        Transform screenToWorld = new MatrixTransform();
        Transform worldToScreen = new MatrixTransform();
        /// <summary>
        /// Tick lines live on graphCanvas and their labels on the axis canvases. Each line list and
        /// its label list are kept the same length, with index i pairing a line with its label.
        /// </summary>
        List<Line> verticalTicks = new List<Line>();
        List<Line> horizontalTicks = new List<Line>();
        List<TextBlock> verticalTickLabels = new List<TextBlock>();
        List<TextBlock> horizontalTickLabels = new List<TextBlock>();       
        /// <summary>
        /// Hold the formatted sample number; its text is measured to set how much room one tick
        /// takes.
        /// </summary>
        TextBlock verticalTickTextBlockSample = new TextBlock();
        TextBlock horizontalTickTextBlockSample = new TextBlock();
        /// <summary>
        /// One tooltip is reused for every click and is placed relative to graphCanvas.
        /// </summary>
        ToolTip pointToolTip = new ToolTip();

        /// <summary>
        /// Series are keyed by name. AddDataSeries throws on a duplicate name, and the other series
        /// methods throw on an unknown one.
        /// </summary>
        Dictionary<string, DataSeries> dataSeries = new Dictionary<string, DataSeries>();
        #endregion Members

        #region Public Methods
        public LineChart()
        {
            // Selects the default style, and so the template, registered for LineChart.
            this.DefaultStyleKey = typeof(LineChart);
            this.Loaded += LineChart_Loaded;
        }

        /// <summary>
        /// ApplyTemplate is called first so the part fields are filled before InitChart uses
        /// graphCanvas.
        /// </summary>
        void LineChart_Loaded(object sender, RoutedEventArgs e)
        {
            this.ApplyTemplate();
            InitChart();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as casts leave a field null when a part is missing or of another type. Later
            // code uses graphCanvas, canvasAxisX and canvasAxisY without checking.
            graphCanvas = GetTemplateChild("PART_GraphCanvas") as Canvas;
            canvasAxisX = GetTemplateChild("PART_CanvasAxisX") as Canvas;
            canvasAxisY = GetTemplateChild("PART_CanvasAxisY") as Canvas;
            label_XAxis = GetTemplateChild("PART_Label_XAxis") as TextBlock;
            label_YAxis = GetTemplateChild("PART_Label_YAxis") as TextBlock;

            // From here UpdateGraph does its work, though the canvases may still have zero actual
            // size until layout runs.
            appliedTemplate = true;
        }



        #region Graph ViewPort Publically settable Dependency Properties
        /// <summary>
        /// The default ViewPort instance is shared by every LineChart that does not set its own, as
        /// with any reference-type metadata default. A change calls UpdateGraph, which redraws
        /// ticks, labels and series.
        /// </summary>
        public static readonly DependencyProperty GraphViewPortProperty = DependencyProperty.Register("GraphViewPort", typeof(ViewPort), typeof(LineChart), new PropertyMetadata(new ViewPort(-50, 50, -50, 50), GraphViewPortChanged));
        public ViewPort GraphViewPort
        {
            get { return (ViewPort)GetValue(GraphViewPortProperty); }
            set { SetValue(GraphViewPortProperty, value); }
        }
        /// <summary>
        /// A new viewport pans or zooms the chart. Stored points stay as they are, and the rebuilt
        /// transforms and culls move them.
        /// </summary>
        public static void GraphViewPortChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LineChart)d).UpdateGraph();
        }
        #endregion

        #region Axis Label Publically settable Dependency Properties
        /// <summary>
        /// Registered without a change callback, like the other axis label properties, so setting
        /// them never runs UpdateGraph.
        /// </summary>
        public static readonly DependencyProperty LabelXProperty = DependencyProperty.Register("LabelX", typeof(string), typeof(LineChart), new PropertyMetadata("X Axis"));
        public string LabelX
        {
            get { return (string)GetValue(LabelXProperty); }
            set { SetValue(LabelXProperty, value); }
        }

        public static readonly DependencyProperty LabelYProperty = DependencyProperty.Register("LabelY", typeof(string), typeof(LineChart), new PropertyMetadata("Y Axis"));
        public string LabelY
        {
            get { return (string)GetValue(LabelYProperty); }
            set { SetValue(LabelYProperty, value); }
        }

        public static readonly DependencyProperty AxisLabelFontProperty = DependencyProperty.Register("AxisLabelFont", typeof(FontFamily), typeof(LineChart), new PropertyMetadata(new FontFamily("Arial")));
        public FontFamily AxisLabelFont
        {
            get { return (FontFamily)GetValue(AxisLabelFontProperty); }
            set { SetValue(AxisLabelFontProperty, value); }
        }

        public static readonly DependencyProperty AxisLabelColorProperty = DependencyProperty.Register("AxisLabelColor", typeof(Brush), typeof(LineChart), new PropertyMetadata(new SolidColorBrush(Colors.Black)));
        public Brush AxisLabelColor
        {
            get { return (Brush)GetValue(AxisLabelColorProperty); }
            set { SetValue(AxisLabelColorProperty, value); }
        }

        public static readonly DependencyProperty AxisLabelFontSizeProperty = DependencyProperty.Register("AxisLabelFontSize", typeof(double), typeof(LineChart), new PropertyMetadata(12.0));
        public double AxisLabelFontSize
        {
            get { return (double)GetValue(AxisLabelFontSizeProperty); }
            set { SetValue(AxisLabelFontSizeProperty, value); }
        }
        #endregion

        #region Graphs Axis Tick Settings

        /// <summary>
        /// Plain snapshots of the counts from the last tick update, not dependency properties, so
        /// changes to them raise no notification.
        /// </summary>
        public int MaxNumVerticalTicks { get { return maxVerticalTicks; } }
        public int MaxNumbHorizontalTicks { get { return maxHorizontalTicks; } }
        public int ActualNumHorizontalTicks { get { return actualNumHorizontalTicks; } }
        public int ActualNumVerticalTicks { get { return actualNumVerticalTicks; } }
        /// <summary>
        /// Each tick property below calls UpdateGraph on change. That rebuilds both axes and every
        /// series, not just the one axis.
        /// </summary>
        public static readonly DependencyProperty DrawHorizontalTicksProperty = DependencyProperty.Register("DrawHorizontalTicks", typeof(bool), typeof(LineChart), new PropertyMetadata(true, new PropertyChangedCallback(HorizontalTicksChanged)));
        public bool DrawHorizontalTicks
        {
            get { return (bool)GetValue(DrawHorizontalTicksProperty); }
            set { SetValue(DrawHorizontalTicksProperty, value); }
        }

        public static readonly DependencyProperty DrawVerticalTicksProperty = DependencyProperty.Register("DrawVerticalTicks", typeof(bool), typeof(LineChart), new PropertyMetadata(true, new PropertyChangedCallback(VerticalTicksChanged)));
        public bool DrawVerticalTicks
        {
            get { return (bool)GetValue(DrawVerticalTicksProperty); }
            set { SetValue(DrawVerticalTicksProperty, value); }
        }

        /// <summary>
        /// A request only. The count used is capped by how many labels fit the canvas height and
        /// can be read from ActualNumHorizontalTicks.
        /// </summary>
        public static readonly DependencyProperty NumHorizontalTicksProperty = DependencyProperty.Register("NumHorizontalTicks", typeof(int), typeof(LineChart), new PropertyMetadata(10, new PropertyChangedCallback(HorizontalTicksChanged)));
        public int NumHorizontalTicks
        {
            get { return (int)GetValue(NumHorizontalTicksProperty); }
            set { SetValue(NumHorizontalTicksProperty, value); }
        }

        public static readonly DependencyProperty NumVerticalTicksProperty = DependencyProperty.Register("NumVerticalTicks", typeof(int), typeof(LineChart), new PropertyMetadata(10, new PropertyChangedCallback(VerticalTicksChanged)));
        public int NumVerticalTicks
        {
            get { return (int)GetValue(NumVerticalTicksProperty); }
            set { SetValue(NumVerticalTicksProperty, value); }
        }
        #endregion

        #region h/v ticks text block settings
        public static readonly DependencyProperty HorizontalTickBrushProperty = DependencyProperty.Register("HorizontalTickBrush", typeof(Brush), typeof(LineChart), new PropertyMetadata(new SolidColorBrush(Colors.Black), new PropertyChangedCallback(HorizontalTicksChanged)));
        public Brush HorizontalTickBrush
        {
            get { return (Brush)GetValue(HorizontalTickBrushProperty); }
            set { SetValue(HorizontalTickBrushProperty, value); }
        }

        public static readonly DependencyProperty VerticalTickBrushProperty = DependencyProperty.Register("VerticalTickBrush", typeof(Brush), typeof(LineChart), new PropertyMetadata(new SolidColorBrush(Colors.Black), new PropertyChangedCallback(VerticalTicksChanged)));
        public Brush VerticalTickBrush
        {
            get { return (Brush)GetValue(VerticalTickBrushProperty); }
            set { SetValue(VerticalTickBrushProperty, value); }
        }

        public static readonly DependencyProperty HorizontalTickThicknessProperty = DependencyProperty.Register("HorizontalTickThickness", typeof(double), typeof(LineChart), new PropertyMetadata(0.5, new PropertyChangedCallback(HorizontalTicksChanged)));
        public double HorizontalTickThickness
        {
            get { return (double)GetValue(HorizontalTickThicknessProperty); }
            set { SetValue(HorizontalTickThicknessProperty, value); }
        }

        public static readonly DependencyProperty VerticalTickThicknessProperty = DependencyProperty.Register("VerticalTickThickness", typeof(double), typeof(LineChart), new PropertyMetadata(0.5, new PropertyChangedCallback(VerticalTicksChanged)));
        public double VerticalTickThickness
        {
            get { return (double)GetValue(VerticalTickThicknessProperty); }
            set { SetValue(VerticalTickThicknessProperty, value); }
        }

        public static readonly DependencyProperty HorizontalTickLabelFontProperty = DependencyProperty.Register("HorizontalTickLabelFont", typeof(FontFamily), typeof(LineChart), new PropertyMetadata(new FontFamily("Arial"), new PropertyChangedCallback(HorizontalTicksChanged)));
        public FontFamily HorizontalTickLabelFont
        {
            get { return (FontFamily)GetValue(HorizontalTickLabelFontProperty); }
            set { SetValue(HorizontalTickLabelFontProperty, value); }
        }

        public static readonly DependencyProperty VerticalTickLabelFontProperty = DependencyProperty.Register("VerticalTickLabelFont", typeof(FontFamily), typeof(LineChart), new PropertyMetadata(new FontFamily("Arial"), new PropertyChangedCallback(VerticalTicksChanged)));
        public FontFamily VerticalTickLabelFont
        {
            get { return (FontFamily)GetValue(VerticalTickLabelFontProperty); }
            set { SetValue(VerticalTickLabelFontProperty, value); }
        }

        /// <summary>
        /// A .NET custom numeric format. It also formats the sample number that caps the horizontal
        /// tick count, and the Y value in the tooltip.
        /// </summary>
        public static readonly DependencyProperty HorizontalTickFormatProperty = DependencyProperty.Register("HorizontalTickFormat", typeof(String), typeof(LineChart), new PropertyMetadata("#0.00", new PropertyChangedCallback(HorizontalTicksChanged)));
        public string HorizontalTickFormat
        {
            get { return (string)GetValue(HorizontalTickFormatProperty); }
            set { SetValue(HorizontalTickFormatProperty, value); }
        }

        /// <summary>
        /// Formats the X axis labels, the X value in the tooltip, and the sample that caps the
        /// vertical tick count.
        /// </summary>
        public static readonly DependencyProperty VerticalTickFormatProperty = DependencyProperty.Register("VerticalTickFormat", typeof(String), typeof(LineChart), new PropertyMetadata("#0.00", new PropertyChangedCallback(VerticalTicksChanged)));
        public string VerticalTickFormat
        {
            get { return (string)GetValue(VerticalTickFormatProperty); }
            set { SetValue(VerticalTickFormatProperty, value); }
        }

        public static readonly DependencyProperty HorizontalTickFontSizeProperty = DependencyProperty.Register("HorizontalTickFontSize", typeof(double), typeof(LineChart), new PropertyMetadata(10.0, new PropertyChangedCallback(HorizontalTicksChanged)));
        public double HorizontalTickFontSize
        {
            get { return (double)GetValue(HorizontalTickFontSizeProperty); }
            set { SetValue(HorizontalTickFontSizeProperty, value); }
        }

        public static readonly DependencyProperty VerticalTickFontSizeProperty = DependencyProperty.Register("VerticalTickFontSize", typeof(double), typeof(LineChart), new PropertyMetadata(10.0, new PropertyChangedCallback(VerticalTicksChanged)));
        public double VerticalTickFontSize
        {
            get { return (double)GetValue(VerticalTickFontSizeProperty); }
            set { SetValue(VerticalTickFontSizeProperty, value); }
        }

        /// <summary>
        /// Pixel gap added to the sample label height when working out how many horizontal ticks
        /// fit.
        /// </summary>
        public static readonly DependencyProperty HorizontalTickMarginProperty = DependencyProperty.Register("HorizontalTickMargin", typeof(double), typeof(LineChart), new PropertyMetadata(5.0, new PropertyChangedCallback(HorizontalTicksChanged)));
        public double HorizontalTickMargin
        {
            get { return (double)GetValue(HorizontalTickMarginProperty); }
            set { SetValue(HorizontalTickMarginProperty, value); }
        }

        public static readonly DependencyProperty VerticalTickMarginProperty = DependencyProperty.Register("VerticalTickMargin", typeof(double), typeof(LineChart), new PropertyMetadata(5.0, new PropertyChangedCallback(VerticalTicksChanged)));
        public double VerticalTickMargin
        {
            get { return (double)GetValue(VerticalTickMarginProperty); }
            set { SetValue(VerticalTickMarginProperty, value); }
        }

        public static void VerticalTicksChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LineChart)d).UpdateGraph();
        }

        public static void HorizontalTicksChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LineChart)d).UpdateGraph();
        }
        #endregion


        #region Canvas Property Settings
        public static readonly DependencyProperty LineChartBackgroundColorProperty = DependencyProperty.Register("LineChartBackgroundColor", typeof(Brush), typeof(LineChart), new PropertyMetadata(new SolidColorBrush(Colors.White), new PropertyChangedCallback(BackGroundBushChanged)));
        public Brush LineChartBackgroundColor
        {
            get { return (Brush)GetValue(LineChartBackgroundColorProperty); }
            set { SetValue(LineChartBackgroundColorProperty, value); }
        }
        public static void BackGroundBushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Before the template is applied there is no canvas; the template binds its
            // background to this property.
            if (((LineChart)d).graphCanvas != null)
            {
                ((LineChart)d).graphCanvas.Background = (Brush)e.NewValue;
            }
        }
        #endregion

        #region Dataset Preference Settings
        /// <summary>
        /// Chooses whether UpdateDataSets culls by X or by Y. It has no change callback, so a
        /// change takes effect on the next UpdateGraph.
        /// </summary>
        public static readonly DependencyProperty CullOrientationProperty = DependencyProperty.Register("CullOrientation", typeof(Orientation), typeof(LineChart), new PropertyMetadata(Orientation.Horizontal));
        public Orientation CullOrientation
        {
            get { return (Orientation)GetValue(CullOrientationProperty); }
            set { SetValue(CullOrientationProperty, value); }
        }
        #endregion

        /// <summary>
        /// The transforms and tick counts depend on the canvas's actual size, so each resize
        /// rebuilds them all.
        /// </summary>
        void graphCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateGraph();
        }
        #endregion Public Methods

        #region Non Public Methods

        #region Chart Methods
        /// <summary>
        /// Needs graphCanvas from the template. It ends with UpdateGraph so the first draw uses the
        /// canvas size at load.
        /// </summary>
        private void InitChart()
        {
            this.graphCanvas.Cursor = Cursors.Stylus;

            this.pointToolTip.PlacementTarget = this.graphCanvas;
            this.pointToolTip.Foreground = new SolidColorBrush(Colors.Black);
            this.pointToolTip.Background = new SolidColorBrush(Colors.Gray);
            // Loaded comes again each time the control is put back in the tree, so the handlers
            // are removed first to keep one subscription each.
            this.graphCanvas.MouseMove -= graphCanvas_MouseMove;
            this.graphCanvas.MouseLeftButtonDown -= graphCanvas_MouseDown;
            this.graphCanvas.MouseLeave -= graphCanvas_MouseLeave;
            this.graphCanvas.SizeChanged -= graphCanvas_SizeChanged;
            this.graphCanvas.MouseMove += graphCanvas_MouseMove;
            this.graphCanvas.MouseLeftButtonDown += graphCanvas_MouseDown;
            this.graphCanvas.MouseLeave += graphCanvas_MouseLeave;
            this.graphCanvas.SizeChanged += graphCanvas_SizeChanged;
            UpdateGraph();
        }

        void graphCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            pointToolTip.IsOpen = false;
        }

        /// <summary>
        /// Each left click toggles the tooltip. UpdateLayout runs first so ActualWidth matches the
        /// current content, which lets the tip be centred horizontally on the cursor, 32 pixels
        /// below it. The text is set only on mouse moves, so a fresh tip shows the last text until
        /// the mouse moves.
        /// </summary>
        void graphCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            pointToolTip.IsOpen = !pointToolTip.IsOpen;
            if (pointToolTip.IsOpen)
            {
                graphCanvas.UpdateLayout();
                pointToolTip.HorizontalOffset = e.GetPosition(graphCanvas).X - pointToolTip.ActualWidth / 2;
                pointToolTip.VerticalOffset = e.GetPosition(graphCanvas).Y + 32;
            }
        }

        /// <summary>
        /// While the tip is open, maps the cursor through screenToWorld and shows the world X and
        /// Y. For example, with X_MIN -50 and X_RANGE 100 on a 200-pixel width, pixel X 150 gives
        /// 150 × 0.5 − 50 = 25.
        /// </summary>
        void graphCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (pointToolTip.IsOpen)
            {
                System.Windows.Point p = e.GetPosition(graphCanvas);
                p = screenToWorld.Transform(p);
                // X uses the vertical tick format because vertical ticks carry the X axis labels;
                // Y uses the horizontal one for the same reason.
                pointToolTip.Content = p.X.ToString(VerticalTickFormat) + "," + p.Y.ToString(HorizontalTickFormat);
                graphCanvas.UpdateLayout();
                pointToolTip.HorizontalOffset = e.GetPosition(graphCanvas).X - pointToolTip.ActualWidth / 2;
                pointToolTip.VerticalOffset = e.GetPosition(graphCanvas).Y + 32;
            }
        }

        /// <summary>
        /// Order matters: worldToScreen must be rebuilt before UpdateDataSets hands it to the
        /// series. Before the template is applied this does nothing, and earlier property changes
        /// are picked up by the call at the end of InitChart.
        /// </summary>
        public void UpdateGraph()
        {
            if (appliedTemplate)
            {
                screenToWorld = ScreenToWorldTransform();
                worldToScreen = WorldToScreenTransform();
                UpdateVericalTicks();
                UpdateHorizontalTicks();
                UpdateDataSets();
            }
        }

        /// <summary>
        /// Updates all data sets to use the current transform
        /// </summary>
        public void UpdateDataSets()
        {
            // Data stays in world units, so the cull limits come straight from the viewport with
            // no transform.
            foreach (var d in dataSeries)
            {
                if (CullOrientation == Orientation.Horizontal)
                {
                    d.Value.CullX(GraphViewPort.X_MIN, GraphViewPort.X_MAX);
                }
                else
                {
                    d.Value.CullY(GraphViewPort.Y_MIN, GraphViewPort.Y_MAX);
                }
                // Every series gets the same Transform object. UpdateGraph replaces that object
                // with a new one rather than editing it.
                d.Value.PathTransform = worldToScreen;
            }
        }
        
        /// <summary>
        /// Removes and creates TextBlock labels as needed to
        /// match updated patterns in tick settings
        /// </summary>
        private void UpdateActualNumVerticalTicks()
        {
            // Starts from the requested count, which may be lowered below to what fits.
            actualNumVerticalTicks = NumVerticalTicks;

            // The sample is sampleNumber in this axis's format, for example 10000.00 with the
            // default #0.00.
            verticalTickTextBlockSample.Text = sampleNumber.ToString(VerticalTickFormat);
            verticalTickTextBlockSample.FontFamily = VerticalTickLabelFont;
            verticalTickTextBlockSample.FontSize = VerticalTickFontSize;
            Size textBlockSampleSize = WPFHelper.GetTextBlockSize(verticalTickTextBlockSample.Text, VerticalTickLabelFont.ToString(), VerticalTickFontSize);
            // Each tick is given the sample's height plus the margin. For example, a width of 400,
            // a sample height of 15 and a margin of 5 give (int)(400 / 20) = 20. A request of 10
            // then stays 10, and a request of 30 becomes 20.
            maxVerticalTicks = (int)(this.graphCanvas.ActualWidth / (textBlockSampleSize.Height + VerticalTickMargin));
            if (actualNumVerticalTicks > maxVerticalTicks)
            {
                actualNumVerticalTicks = maxVerticalTicks;
            }
            Line yLine;
            //if the current number of vertical ticks is greater than the number needed
            //then we start removing vertical ticks until the number matches
            if (verticalTicks.Count > actualNumVerticalTicks)
            {
                // Removes from the end so indexes below actualNumVerticalTicks stay valid. Each
                // line is taken out with its label to keep the two lists paired.
                for (int i = verticalTicks.Count - 1; i >= actualNumVerticalTicks; --i)
                {
                    this.graphCanvas.Children.Remove(verticalTicks[i]);
                    verticalTicks.RemoveAt(i);
                    this.canvasAxisX.Children.Remove(verticalTickLabels[i]);
                    verticalTickLabels.RemoveAt(i);
                }
            }
            else
            {
                // Only the shortfall is created; existing lines and labels are reused and restyled
                // by the caller. When the counts are equal, this loops zero times.
                int num_ticks_left_to_make = actualNumVerticalTicks - verticalTicks.Count;
                for (int i = 0; i < num_ticks_left_to_make; ++i)
                {
                    yLine = new Line();
                    yLine.IsHitTestVisible = false;
                    yLine.Visibility = Visibility.Visible;
                    verticalTicks.Add(yLine);
                    this.graphCanvas.Children.Add(yLine);

                    TextBlock xTicksLabelTextBlock = new TextBlock();
                    xTicksLabelTextBlock.Visibility = Visibility.Visible;
                    verticalTickLabels.Add(xTicksLabelTextBlock);
                    this.canvasAxisX.Children.Add(xTicksLabelTextBlock);
                }
            }
        }

        /// <summary>
        /// Creates and removes TextBlocks from the UI to Match update patterns
        /// in Tick settings
        /// </summary>
        private void UpdateActualNumHorizontalTicks()
        {
            // Same scheme as the vertical version, but the ticks are fitted to the canvas height.
            // For example, a height of 300, a sample height of 15 and a margin of 5 fit 15 ticks.
            actualNumHorizontalTicks = NumHorizontalTicks;

            horizontalTickTextBlockSample.Text = sampleNumber.ToString(HorizontalTickFormat);
            horizontalTickTextBlockSample.FontFamily = HorizontalTickLabelFont;
            horizontalTickTextBlockSample.FontSize = HorizontalTickFontSize;
            Size textBlockSampleSize = WPFHelper.GetTextBlockSize(horizontalTickTextBlockSample.Text, HorizontalTickLabelFont.ToString(), HorizontalTickFontSize);
            maxHorizontalTicks = (int)(this.graphCanvas.ActualHeight / (textBlockSampleSize.Height + HorizontalTickMargin));
            if (actualNumHorizontalTicks > maxHorizontalTicks)
            {
                actualNumHorizontalTicks = maxHorizontalTicks;
            }
            Line xLine;
            //if the current number of horizontal ticks is greater than the number needed
            //then we start removing horizontal ticks until the number matches
            if (horizontalTicks.Count > actualNumHorizontalTicks)
            {
                for (int i = horizontalTicks.Count - 1; i >= actualNumHorizontalTicks; --i)
                {
                    this.graphCanvas.Children.Remove(horizontalTicks[i]);
                    horizontalTicks.RemoveAt(i);
                    this.canvasAxisY.Children.Remove(horizontalTickLabels[i]);
                    horizontalTickLabels.RemoveAt(i);
                }
            }
            else
            {
                int num_ticks_left_to_make = actualNumHorizontalTicks - horizontalTicks.Count;
                for (int i = 0; i < num_ticks_left_to_make; ++i)
                {
                    xLine = new Line();
                    xLine.IsHitTestVisible = false;
                    // New horizontal lines keep the default Visibility; UpdateHorizontalTicks sets
                    // it explicitly in either branch.
                    horizontalTicks.Add(xLine);
                    this.graphCanvas.Children.Add(xLine);

                    TextBlock yTicksLabelTextBlock = new TextBlock();
                    yTicksLabelTextBlock.Visibility = Visibility.Visible;
                    horizontalTickLabels.Add(yTicksLabelTextBlock);
                    this.canvasAxisY.Children.Add(yTicksLabelTextBlock);
                }
            }
        }

        /// <summary>
        /// Verticals Ticks (X Axis) Layout
        /// </summary>
        private void UpdateVericalTicks()
        {
            UpdateActualNumVerticalTicks();
            // Ticks split the width into actualNumVerticalTicks equal steps starting at X_MIN, so
            // the last one falls one step short of X_MIN + X_RANGE. For example, X_MIN -50,
            // X_RANGE 100, a width of 400 and 10 ticks give 40-pixel and 10-unit steps, with
            // labels -50, -40 … 40.
            double x_pixel_step_size = this.graphCanvas.ActualWidth / actualNumVerticalTicks;
            double x_tick_value_step_size = GraphViewPort.X_RANGE / actualNumVerticalTicks;
            double maxLabelWidth = 0;
            for (int i = 0; i < actualNumVerticalTicks; ++i)
            {
                verticalTickLabels[i].Foreground = VerticalTickBrush;
                verticalTickLabels[i].Text = ((i * x_tick_value_step_size) + GraphViewPort.X_MIN).ToString(VerticalTickFormat);
                verticalTickLabels[i].FontFamily = VerticalTickLabelFont;
                verticalTickLabels[i].FontSize = VerticalTickFontSize;
                Size labelSize = WPFHelper.GetTextBlockSize(verticalTickLabels[i].Text, VerticalTickLabelFont.ToString(), VerticalTickFontSize);
                if (labelSize.Width > maxLabelWidth)
                {
                    maxLabelWidth = labelSize.Width;
                }
                // The left edge is set back by the label's own width and the top is set down by
                // half of it. The -45 degree rotation below turns about the label's top-left
                // corner, the default origin.
                verticalTickLabels[i].SetValue(Canvas.LeftProperty, (i * x_pixel_step_size) - labelSize.Width + 5);
                verticalTickLabels[i].SetValue(Canvas.TopProperty, labelSize.Width / 2 + 10);

                //Set rotation transform
                RotateTransform rotateTransform = new RotateTransform();
                rotateTransform.Angle = -45;
                verticalTickLabels[i].RenderTransform = rotateTransform;
            }
            // The X axis canvas grows to fit the widest label, which can change the space left to
            // graphCanvas.
            canvasAxisX.Height = maxLabelWidth + 5;
            //Layout updated to ensure Tick sizing is correct after the canvas Height can change depending on labels
            this.graphCanvas.UpdateLayout();
            if (DrawVerticalTicks)
            {
                //Draws vertical ticks
                for (int i = 0; i < verticalTicks.Count; ++i)
                {
                    verticalTicks[i].Stroke = VerticalTickBrush;
                    verticalTicks[i].StrokeThickness = VerticalTickThickness;
                    verticalTicks[i].Y1 = 0;
                    verticalTicks[i].Y2 = this.graphCanvas.ActualHeight;
                    // Lines sit at the same pixel steps as the labels and span the canvas height
                    // as measured after the layout pass.
                    verticalTicks[i].X1 = verticalTicks[i].X2 = i * x_pixel_step_size;
                    verticalTicks[i].Visibility = Visibility.Visible;
                }

            }
            else
            {
                for (int i = 0; i < verticalTicks.Count; ++i)
                {
                    // Hidden lines are kept for reuse, and their labels stay visible either way.
                    verticalTicks[i].Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Horizontal Tick (Y Axis) Layout
        /// </summary>
        private void UpdateHorizontalTicks()
        {
            UpdateActualNumHorizontalTicks();
            // Rows run down from Y_MAX because screen Y grows downward. With Y_MAX 50, 10-unit
            // steps and 30-pixel steps, row 0 at pixel 0 reads 50 and row 3 at pixel 90 reads 20.
            double y_pixel_step_size = this.graphCanvas.ActualHeight / actualNumHorizontalTicks;
            double y_tick_value_step_size = GraphViewPort.Y_RANGE / actualNumHorizontalTicks;
            double maxLabelWidth = 0;
            for (int i = actualNumHorizontalTicks - 1; i >= 0; --i)
            {
                horizontalTickLabels[i].Foreground = HorizontalTickBrush;
                horizontalTickLabels[i].Text = (GraphViewPort.Y_MAX - (i * y_tick_value_step_size)).ToString(HorizontalTickFormat);
                horizontalTickLabels[i].FontFamily = HorizontalTickLabelFont;
                horizontalTickLabels[i].FontSize = HorizontalTickFontSize;
                Size labelSize = WPFHelper.GetTextBlockSize(horizontalTickLabels[i].Text, HorizontalTickLabelFont.ToString(), HorizontalTickFontSize);
                if (labelSize.Width > maxLabelWidth)
                {
                    maxLabelWidth = labelSize.Width;
                }
                // Each label is centred on its tick by half its height, so the row 0 label extends
                // half its height above the canvas top.
                horizontalTickLabels[i].SetValue(Canvas.TopProperty, (i * y_pixel_step_size) - labelSize.Height / 2);
                horizontalTickLabels[i].SetValue(Canvas.LeftProperty, 2.5);
            }
            // The Y axis canvas is widened to the widest label plus 5 pixels.
            canvasAxisY.Width = maxLabelWidth + 5;
            //Layout updated to ensure Tick sizing is correct after the canvas width can change depending on labels
            this.graphCanvas.UpdateLayout();
            if (DrawHorizontalTicks)
            {
                for (int i = 0; i < horizontalTicks.Count; ++i)
                {
                    horizontalTicks[i].Stroke = HorizontalTickBrush;
                    horizontalTicks[i].StrokeThickness = HorizontalTickThickness;
                    horizontalTicks[i].X1 = 0;
                    horizontalTicks[i].X2 = this.graphCanvas.ActualWidth;
                    horizontalTicks[i].Y1 = horizontalTicks[i].Y2 = i * y_pixel_step_size;
                    horizontalTicks[i].Visibility = Visibility.Visible;
                }
            }
            else
            {
                for (int i = 0; i < horizontalTicks.Count; ++i)
                {
                    horizontalTicks[i].Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion

        #region DataSeries Methods

        /// <summary>
        /// Needs the template applied, since the path goes straight onto graphCanvas. A duplicate
        /// name throws from Dictionary.Add before anything is added. The new series takes the
        /// current worldToScreen but is not culled until the next UpdateGraph.
        /// </summary>
        public void AddDataSeries(string name, bool visible) 
        {
            dataSeries.Add(name, new DataSeries());
            dataSeries[name].PathTransform = worldToScreen;
            this.graphCanvas.Children.Add(dataSeries[name].Path);
            if (visible)
            {
                ShowDataSeries(name);
            }
            else
            {
                HideDataSeries(name);
            }
        }

        /// <summary>
        /// Returns a read-only live view that changes as points are added or removed.
        /// </summary>
        public IList<System.Windows.Point> GetDataSeries(string name)
        {
            return dataSeries[name].DataSet;
        }

        /// <summary>
        /// Keeps the series and its path on the canvas; only the points go.
        /// </summary>
        public void ClearDataSeries(string name)
        {
            dataSeries[name].ClearDataSeries();
        }

        /// <summary>
        /// Brush and thickness go straight to the path, so they show without calling UpdateGraph.
        /// </summary>
        public void SetDataSeriesThickness(string name, double thickness) 
        {
            dataSeries[name].StrokeThickness = thickness;
        }

        public void SetDataSeriesBrush(string name, Brush brush) 
        {
            dataSeries[name].Brush = brush;
        }

        /// <summary>
        /// The path is removed from the canvas before the entry, so the lookup still succeeds; an
        /// unknown name throws.
        /// </summary>
        public void RemoveDataSeries(string name)
        {
            this.graphCanvas.Children.Remove(dataSeries[name].Path);
            dataSeries.Remove(name);
        }

        /// <summary>
        /// Does not call UpdateGraph, so ticks and transforms are left as they are.
        /// </summary>
        public void AddPointToDataSeries(string name, System.Windows.Point p)
        {
            dataSeries[name].AddPoint(p);
        }

        public void RemovePointFromDataSeries(string name, System.Windows.Point p) 
        {
            dataSeries[name].RemovePoint(p);
        }

        /// <summary>
        /// A hidden series is still culled and given the transform on each UpdateGraph.
        /// </summary>
        public void HideDataSeries(string name)
        {
            dataSeries[name].IsVisible = false;
        }

        public void ShowDataSeries(string name) 
        {
            dataSeries[name].IsVisible = true;
        }
        #endregion

        /// <summary>
        /// Reads only the last point of each series, so the result is the largest X only when each
        /// series was filled in increasing X. It starts at 0, so no points or only negative X give
        /// 0. For example, last points (30, 5) and (45, -2) give 45.
        /// </summary>
        public double GetMaxDataPointXFromAllSets()
        {
            double maxX = 0;
            foreach (var entry in dataSeries)
            {
                IList<System.Windows.Point> data = entry.Value.DataSet;
                int lastIndex = entry.Value.DataSet.Count - 1;
                if (lastIndex >= 0)
                {
                    var temp = data[lastIndex];

                    if (temp.X > maxX)
                    {
                        maxX = data[lastIndex].X;
                    }
                }
            }
            return maxX;
        }

        /// <summary>
        /// Same scheme as the X version on the last point's Y. For example, last points (30, 5) and
        /// (45, -2) give 5, and all-negative Y gives 0.
        /// </summary>
        public double GetMaxDataPointYFromAllSets()
        {
            double maxY = 0;
            foreach (var entry in dataSeries)
            {
                IList<System.Windows.Point> data = entry.Value.DataSet;
                int lastIndex = entry.Value.DataSet.Count - 1;
                if (lastIndex >= 0)
                {
                    var temp = data[lastIndex];

                    if (temp.Y > maxY)
                    {
                        maxY = data[lastIndex].Y;
                    }
                }
            }
            return maxY;
        }

        #region Graphics Transform Methods
        /// <summary>
        /// Maps pixel (px, py) to world (px·sx + X_MIN, Y_MAX − py·sy). This undoes
        /// WorldToScreenTransform as long as Y_MAX equals Y_MIN + Y_RANGE. For example, X_RANGE 100
        /// over 200 pixels gives sx 0.5, and pixel row 0 reads Y_MAX.
        /// </summary>
        private Transform ScreenToWorldTransform()
        {
            double sx = GraphViewPort.X_RANGE / graphCanvas.ActualWidth;
            double sy = GraphViewPort.Y_RANGE / graphCanvas.ActualHeight;

            Matrix m = new Matrix(sx, 0, 0, -sy, GraphViewPort.X_MIN, GraphViewPort.Y_MAX);
            MatrixTransform mt = new MatrixTransform();
            mt.Matrix = m;
            return mt;
        }

        /// <summary>
        /// Scales world units to pixels and flips Y with -sy because screen Y grows downward. The
        /// offsets tx and ty end up as the pixel position of world (0, 0).
        /// </summary>
        private Transform WorldToScreenTransform()
        {
            //Get Scale
            double sx = graphCanvas.ActualWidth / GraphViewPort.X_RANGE;
            double sy = graphCanvas.ActualHeight / GraphViewPort.Y_RANGE;

            //Calculate transposition factors
            double tx = (GraphViewPort.X_MIN + (GraphViewPort.X_RANGE / 2)) * sx;
            // ty starts as the vertical centre of the viewport expressed in pixels, the
            // counterpart of tx on the X axis.
            double ty = (GraphViewPort.Y_MIN + (GraphViewPort.Y_RANGE / 2)) * sy;

            // tx becomes half the width less the centre's offset, the pixel of world x 0. For
            // example, with X_MIN -50, X_RANGE 100 and width 200, sx is 2 and tx starts at 0, so tx
            // becomes 100 and world x -50 maps to pixel 0.
            tx = -tx + (graphCanvas.ActualWidth / 2);

            // ty becomes half the height plus the centre's offset, the pixel of world y 0. For
            // example, with Y_MIN -50, Y_RANGE 100 and height 100, sy is 1 and ty starts at 0, so ty
            // becomes 50 and world y 50 maps to pixel 0.
            ty += (graphCanvas.ActualHeight / 2);

            MatrixTransform mt = new MatrixTransform();
            // A world point (wx, wy) lands on pixel (wx·sx + tx, −wy·sy + ty).
            mt.Matrix = new Matrix(sx, 0, 0, -sy, tx, ty);
            return mt;
        }
        #endregion

        #endregion Non Public Methods
    }
}
