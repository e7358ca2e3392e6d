/*
 * Records a brain-sensor session. BeginSession connects to a ThinkGear socket on the local
 * machine. Each Esense packet received then updates the signal meter and adds attention and
 * meditation points, at most one per whole second, to a chart that scrolls to keep the newest 30
 * points. Samples are stored only while recording, which starts when the begin-recording popup is
 * clicked or BeginRecording is called, and only when the packet's poor-signal value is 0. The last
 * seven stored samples feed achievement checks, and the popups they produce fade out. When the
 * connection completes, stored data brings up a save prompt; otherwise the user goes back to the
 * main page or is offered a retry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Visifire.Charts;
using PersistenceLayer;
using BrainYogaJournal.Helpers;

using BrainYogaJournal.Localization;
using Alchemy.Hardware.Neurosky.ThinkGear;
using Alchemy.Hardware;
using Alchemy.Helpers;

namespace BrainYogaJournal
{
    public partial class RecorderControl : UserControl
    {
        /// <summary>
        /// Count of consecutive no-data packets (poor signal exactly 200) after which the meter
        /// switches to its no-signal state.
        /// </summary>
        private const int noDataThreshold = 6;
        
        /// <summary>
        /// Points kept per series and the initial X axis span; older points are dropped from the
        /// front of each series.
        /// </summary>
        private int maxPoints = 30;
        private ThinkGearSocketConnector tgsp;
        /// <summary>
        /// Shared store taken from the application resources; the constructor overload that takes a
        /// Persistence replaces it.
        /// </summary>
        public Persistence p = (Persistence)BrainYogaJournalApplication.Current.Resources["Persistance"];
        /// <summary>
        /// Host for achievement popups, placed at the bottom centre and kept at Z index -1000 while
        /// it has nothing to show.
        /// </summary>
        private StackPanel sp = new StackPanel();
        private Axis YAxis;
        private Axis XAxis;
        private DataSeries meditationSeries;
        DataPointCollection attentionPoints; 
        private DataSeries attentionSeries;
        DataPointCollection meditationPoints;
        /// <summary>
        /// Starts at the threshold, so the meter shows no signal from the first no-data packet
        /// until a usable reading arrives.
        /// </summary>
        private int nodataCount = noDataThreshold;
        /// <summary>
        /// Origin for chart X values and for the displayed session length.
        /// </summary>
        private DateTime startTime;
         private CustomMessageBox connectorMessageBox;
         /// <summary>
         /// Gates storing only: packets are still charted while this is false, but none go into
         /// sessionData.
         /// </summary>
         private bool isRecording = false;
         BeginRecordingPopup recPopUp;
         /// <summary>
         /// Every stored sample of the session; written to persistence if the user chooses to save.
         /// </summary>
         private List<EsenseEventArgs> sessionData;
         /// <summary>
         /// Sliding window of the most recent stored samples, passed to the achievement check.
         /// </summary>
         private List<EsenseEventArgs> sessionDataCalcAchivements;
         private ThinkGearAchievements tgAchievements;
         private CustomMessageBox askSaveMessageBox;
        /// <summary>
        /// Maps each running fade storyboard to the popup stack it fades, so the Completed handler
        /// removes the right stack.
        /// </summary>
        private Dictionary<Object, UIElement> storyboardTargets = new Dictionary<object, UIElement>();
        public RecorderControl( Persistence p)
            : this()
        {
            this.p = p;
        }

        public RecorderControl()
        {
            InitializeComponent();

            connectorMessageBox = new CustomMessageBox();
            connectorMessageBox.Message = AppStrings.conntectorWindowMessage;
            connectorMessageBox.MessageBoxTitle = AppStrings.connectorWindowTitle;
            connectorMessageBox.messageTextBlock.Margin = new Thickness(5.0);
            connectorMessageBox.messageTextBlock.FontSize = 16.0;
            connectorMessageBox.Width = 420.0;

            string[] meterImages = new string[] {"/BrainYogaJournal;component/Images/SignalMeter/signal_0.png", "/BrainYogaJournal;component/Images/SignalMeter/signal_1.png",
											"/BrainYogaJournal;component/Images/SignalMeter/signal_2.png", "/BrainYogaJournal;component/Images/SignalMeter/signal_3.png",
											"/BrainYogaJournal;component/Images/SignalMeter/signal_4.png"};
            signalMeter.ChangeMeterImages(meterImages, 50);

            // The box is created once and reused for every failed connection, so its handler is
            // attached only here.
            connectorMessageBox.Closed += new EventHandler(connectorMessageBox_Closed);

            sp.Margin = new Thickness(0, 0, 0, 100.0);
            sp.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            sp.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            sp.Width = 300.0;
            sp.Background = new SolidColorBrush(Colors.Transparent);
            // Sent behind the chart until CheckAchievements raises it to show popups.
            Canvas.SetZIndex(sp, -1000);
            LayoutRoot.Children.Add(sp);

            // Marking the right-button press handled keeps Silverlight's default context menu from
            // appearing over the control.
            this.MouseRightButtonDown += (sender, args)=>
            {
                args.Handled = true;
            };
        }

        /// <summary>
        /// Starts storing samples at once with the session clock at zero, without rebuilding the
        /// chart as the popup path does.
        /// </summary>
        public void BeginRecording()
        {
            this.isRecording = true;
            this.startTime = DateTime.UtcNow;
            this.sessionLengthText.Text = new TimeSpan(0, 0, 0).ToString("g");
        }

        /// <summary>
        /// Order matters: the chart, the sample lists and the achievement tracker must exist before
        /// BeginConnect, because the packet and completion handlers read them. isRecording stays
        /// false here, so packets are charted but not stored until recording is started.
        /// </summary>
        public void BeginSession()
        {
            InitializeChart();

            this.nodataCount = noDataThreshold;

            this.sessionData = new List<EsenseEventArgs>();
            this.sessionDataCalcAchivements = new List<EsenseEventArgs>();

            this.tgAchievements = new ThinkGearAchievements(p.AchievementDictionary);

            // Targets port 13854 on the local machine; both handlers are attached before
            // BeginConnect so no early event is lost.
            tgsp = new ThinkGearSocketConnector(1, "127.0.0.1", 13854);
            tgsp.PacketReceived += new PacketReceivedEventHandler(tgsp_PacketReceived);
            tgsp.ConnectionCompleted += new ConnectionCompletedEventHandler(tgsp_ConnectionCompleted);

            tgsp.BeginConnect(15000);
            isRecording = false;
            this.startTime = DateTime.UtcNow;
            this.sessionLengthText.Text = new TimeSpan(0, 0, 0).ToString("g");


            // A popup that is still visible from an earlier attempt is collapsed before a fresh
            // one is added.
            if (recPopUp != null)
                if (recPopUp.Visibility == Visibility.Visible)
                {
                    recPopUp.Visibility = Visibility.Collapsed; recPopUp = null;

               }

            ShowBeginRecordingPopup();
        }

        public void ShowBeginRecordingPopup()
        {
            recPopUp = new BeginRecordingPopup();
            recPopUp.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            recPopUp.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

            recPopUp.IsEnabledChanged += new DependencyPropertyChangedEventHandler(recPopUp_IsEnabledChanged);

            LayoutRoot.Children.Add(recPopUp);
        }


        /// <summary>
        /// The popup reports the user's action through an IsEnabled change. Recording starts only
        /// if its Clicked flag is set, and it starts on a rebuilt chart, so points plotted
        /// beforehand are discarded and X restarts at 0.
        /// </summary>
        void recPopUp_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (recPopUp.Clicked)
            {
                InitializeChart();
                startTime = DateTime.UtcNow;
                isRecording = true;
            }
        }

        /// <summary>
        /// The recording flag is cleared before the connection ends, so the completion handler
        /// routes only by whether any data was stored.
        /// </summary>
        public void StopSession()
        {
            this.isRecording = false;
            if (tgsp != null)
            {
                tgsp.EndConnect();
            }
        }

        /// <summary>
        /// Rebuilds the chart from scratch: Y spans 0 to 100 in steps of 10, and X spans 0 to
        /// maxPoints. attentionPoints and meditationPoints are rebound to the new series'
        /// collections, which drops all earlier points.
        /// </summary>
        public void InitializeChart()
        {
            this.MyChart.AxesX.Clear();
            this.MyChart.AxesY.Clear();
            this.MyChart.Series.Clear();
            this.MyChart.Titles.Clear();

            MyChart.BorderThickness = new Thickness(3.0, 0.0, 3.0, 3.0);
            MyChart.BorderBrush = (Brush)BrainYogaJournalApplication.Current.Resources["DefaultBorderColorBrush"];
            MyChart.ScrollingEnabled = false;

            Visifire.Charts.Title mytitle = new Visifire.Charts.Title();
            mytitle.FontColor = (System.Windows.Media.Brush)BrainYogaJournalApplication.Current.Resources["CalendarForegroundBrush"];
            mytitle.Text = AppStrings.RecordingChartTitle;
            this.MyChart.Titles.Add(mytitle);

            YAxis = new Axis();
            YAxis.AxisMinimum = 0;
            YAxis.AxisMaximum = 100;
            YAxis.Interval = 10;
            YAxis.LineColor = (Brush)BrainYogaJournalApplication.Current.Resources["DefaultBorderColorBrush"];
            YAxis.Title = AppStrings.RecorderYAxisLabel;
            YAxis.TitleFontColor = (System.Windows.Media.Brush)BrainYogaJournalApplication.Current.Resources["DefaultForegroundColorBrush"];
            YAxis.AxisLabels = new AxisLabels();
            YAxis.AxisLabels.FontColor = (System.Windows.Media.Brush)BrainYogaJournalApplication.Current.Resources["DefaultForegroundColorBrush"];
            this.MyChart.AxesY.Add(YAxis);

            XAxis = new Axis();
            XAxis.AxisMinimum = 0;
            XAxis.AxisMaximum = maxPoints;
            XAxis.Interval = 1;
            XAxis.LineColor = (Brush)BrainYogaJournalApplication.Current.Resources["DefaultBorderColorBrush"];
            XAxis.Title = AppStrings.RecorderXAxisLabel;
            XAxis.AxisLabels = new AxisLabels();
            XAxis.AxisLabels.FontColor = (System.Windows.Media.Brush)BrainYogaJournalApplication.Current.Resources["DefaultForegroundColorBrush"];
            XAxis.TitleFontColor = (System.Windows.Media.Brush)BrainYogaJournalApplication.Current.Resources["DefaultForegroundColorBrush"];
            this.MyChart.AxesX.Add(XAxis);

            attentionSeries = new DataSeries();
            attentionSeries.Color = new SolidColorBrush(Color.FromArgb(255, 252, 71, 99));
            attentionPoints = attentionSeries.DataPoints;
            attentionSeries.Name = AppStrings.attentionSeriesLabel;
            attentionSeries.RenderAs = RenderAs.Spline;
            attentionSeries.LightingEnabled = true;
            attentionSeries.LineThickness = 5.0;
            attentionSeries.LabelLineEnabled = true;
            attentionSeries.BorderThickness = new Thickness(7);
            attentionSeries.RadiusX = new CornerRadius(1);
            attentionSeries.RadiusY = new CornerRadius(1);
            attentionSeries.Bevel = true;
            this.MyChart.Series.Add(attentionSeries);

            meditationSeries = new DataSeries();
            meditationSeries.Color = new SolidColorBrush(Color.FromArgb(255, 47, 151, 255));
            meditationPoints = meditationSeries.DataPoints;
            meditationSeries.Name = AppStrings.meditationSeriesLabel;
            meditationSeries.RenderAs = RenderAs.Spline;
            meditationSeries.LightingEnabled = true;
            meditationSeries.LineThickness = 5.0;
            meditationSeries.BorderThickness = new Thickness(7);
            meditationSeries.RadiusX = new CornerRadius(1);
            meditationSeries.RadiusY = new CornerRadius(1);
            meditationSeries.Bevel = true;
            this.MyChart.Series.Add(meditationSeries);

            // A third series, left out of the legend, holds a single point at X -1, left of the
            // initial X axis minimum of 0.
            DataSeries achievementSeries= new DataSeries();
            achievementSeries.ShowInLegend = false;
            achievementSeries.RenderAs = RenderAs.Spline;
            achievementSeries.LightingEnabled = true;
            achievementSeries.LineThickness = 5.0;
            achievementSeries.BorderThickness = new Thickness(7);
            achievementSeries.RadiusX = new CornerRadius(1);
            achievementSeries.RadiusY = new CornerRadius(1);
            achievementSeries.Bevel = true;
            this.MyChart.Series.Add(achievementSeries);
            DataPoint achievementPoint = new DataPoint();
            achievementPoint.XValue = -1;
            achievementPoint.YValue = 1.00;
            achievementSeries.DataPoints.Add(achievementPoint);
        }

        private void tgsp_ConnectionCompleted(ConnectionCompletedEventArgs e)
        {
            // The meter is set to 255 whenever the connection completes, whatever the outcome.
            this.signalMeter.SetSignalStrength(255);

            if (this.sessionData.Count != 0) //Session cancelled but has data associated with it
            {
                this.ShowSaveMessageBox();
            }
            else if (!this.isRecording && e.Canceled)
            {
                ((UserControlContainer)BrainYogaJournalApplication.Current.RootVisual).GetControl<MainPage>().UpdateCalendarSessions();
                ((UserControlContainer)BrainYogaJournalApplication.Current.RootVisual).GetControl<MainPage>().RecorderToMainPage();
            }
            else
            {
                // Connection failed or ended without data: the message box offers a retry, handled
                // in connectorMessageBox_Closed.
                connectorMessageBox.Show();
            }
        }

        /// <summary>
        /// Builds a new save prompt on every call, with Cancel and Save as the button tooltips.
        /// </summary>
        private void ShowSaveMessageBox()
        {
            this.askSaveMessageBox = new CustomMessageBox();
            this.askSaveMessageBox.messageTextBlock.FontSize = 16.0;
            this.askSaveMessageBox.Width = 420.0;
            this.askSaveMessageBox.Title = AppStrings.SaveMessageTitle;
            this.askSaveMessageBox.Message = AppStrings.SaveSession;
            this.askSaveMessageBox.cancelToolTip.Content = AppStrings.Cancel;
            this.askSaveMessageBox.okToolTip.Content = AppStrings.SaveButton;
            this.askSaveMessageBox.Show();
            this.askSaveMessageBox.Closed += new EventHandler(askSaveMessageBox_Closed);
        }

        private void askSaveMessageBox_Closed(object sender, EventArgs e)
        {
            // Closing without a choice (a null dialog result) reopens the prompt, so the user must
            // pick save or discard.
            if (this.askSaveMessageBox.DialogResult == null)
            {
                this.ShowSaveMessageBox();
            }
            else if ((bool)this.askSaveMessageBox.DialogResult != false) //YesButton
            {
                // Splits the samples into three parallel lists, where index i in each comes from
                // the same packet, before handing them to AddNewSession.
                var att = new List<int>();
                var med = new List<int>();
                var dates = new List<DateTime>();
                foreach (var item in sessionData)
                {
                    att.Add(item.Attention);
                    med.Add(item.Meditation);
                    dates.Add(item.TimeStamp);
                }
                p.AddNewSession(att, med, dates);
                p.Save();
            }

            // Runs for both save and discard, so the lists are empty before the view returns to
            // the main page.
            this.sessionData.Clear();
            this.sessionDataCalcAchivements.Clear();
            ((UserControlContainer)BrainYogaJournalApplication.Current.RootVisual).GetControl<MainPage>().UpdateCalendarSessions();
            ((UserControlContainer)BrainYogaJournalApplication.Current.RootVisual).GetControl<MainPage>().RecorderToMainPage();
        }

        void connectorMessageBox_Closed(object sender, EventArgs e)
        {
            // Only an explicit true result retries, by running BeginSession again with a new
            // connector; false or null returns to the main page.
            if(((CustomMessageBox)sender).DialogResult != null && (bool)((CustomMessageBox)sender).DialogResult == true)
            {
                this.BeginSession();
            }
            else
            {
                ((UserControlContainer)BrainYogaJournalApplication.Current.RootVisual).GetControl<MainPage>().RecorderToMainPage();
            }
        }

        void tgsp_PacketReceived(PacketReceivedEventArgs e)
        {
            // Exact type comparison: only packets whose runtime type is EsenseEventArgs itself are
            // handled, not subclasses.
            if (e.GetType() == typeof(EsenseEventArgs))
            {
                bool removed = false;
                EsenseEventArgs ev = e as EsenseEventArgs;

                // Readings below 200 count as signal and reset the no-data counter.
                if (ev.PoorSignal < 200)
                {
                    //Found a signal, reset noDataCount
                    nodataCount = 0;
                    this.signalMeter.SetSignalStrength(ev.PoorSignal);
                }

                // Exactly 200 means no data. The meter shows the raw value until noDataThreshold
                // such packets arrive in a row, then -1. Example: after a good packet the count is
                // 0; five 200s give counts 1 to 5 and still show 200; the sixth reaches 6 and
                // shows -1.
                if (ev.PoorSignal == 200) //No data..
                {
                    nodataCount++;
                    if (nodataCount >= noDataThreshold)
                    {
                        this.signalMeter.SetSignalStrength(-1);
                    }
                    else
                    {
                        this.signalMeter.SetSignalStrength(ev.PoorSignal);
                    }

                }
                else 
                {
                    this.signalMeter.SetSignalStrength(ev.PoorSignal);
                }

                // int.MaxValue is replaced by 0 before storing and plotting; ev is the same object
                // that goes into sessionData, so the stored value is 0 too.
                if (ev.Attention == int.MaxValue)
                    ev.Attention = 0;

                if (ev.Meditation == int.MaxValue)
                    ev.Meditation = 0;
                
                // Only packets with a poor-signal value of 0 are stored, and only while recording.
                if (isRecording && ev.PoorSignal == 0)
                {
                    sessionData.Add(ev);
                    sessionDataCalcAchivements.Add(ev);

                    // Trims from the front so the achievement check sees at most the seven most
                    // recent stored samples.
                    while (sessionDataCalcAchivements.Count > 7)
                    {
                        sessionDataCalcAchivements.RemoveAt(0);
                    }

                    CheckAchievements(sessionDataCalcAchivements);
                }

                UpdateEsensePoints(EsenseType.Attention, ev, maxPoints);
                UpdateEsensePoints(EsenseType.Meditation, ev, maxPoints);

                // Drops the oldest points once a series exceeds maxPoints; any removal forces the
                // X axis to be refitted.
                while (attentionSeries.DataPoints.Count > maxPoints)
                {
                    attentionPoints.RemoveAt(0);
                    removed = true;
                }

                while (meditationSeries.DataPoints.Count > maxPoints)
                {
                    meditationPoints.RemoveAt(0);
                    removed = true;
                }

                //Check if we need to scroll graph
                if (XAxis.ActualAxisMaximum < (double)attentionPoints[attentionPoints.Count-1].XValue || XAxis.ActualAxisMaximum < (double)meditationPoints[meditationPoints.Count - 1].XValue)
                {
                    // The axis is also refitted when the newest point of either series lies past
                    // its actual maximum, even if nothing was removed.
                    removed = true;
                }
                if(removed)
                {
                        // The range is fitted to the attention series: from its first X up to its
                        // last X plus 3, both rounded up. Example: points at X 5 through 34 give a
                        // range of 5 to 37.
                        XAxis.AxisMinimum = Math.Ceiling((double)attentionPoints[0].XValue);
                        XAxis.AxisMaximum = Math.Ceiling((double)attentionPoints[attentionPoints.Count - 1].XValue + 3.0);

                }

            }
        }

        /// <summary>
        /// Each new achievement becomes a popup in one shared stack, and the host panel is brought
        /// to the front. The stack's opacity then goes from 1 to 0 over 2 seconds, after a 4-second
        /// delay.
        /// </summary>
        private void CheckAchievements(List<EsenseEventArgs> list)
        {
            var newAch = tgAchievements.CheckAchievements(list);

            if (newAch.Count > 0)
            {
                StackPanel stack = new StackPanel();

                foreach (var ach in newAch)
                {
                    var ap = new AchievementPopup(ach, false);
                    ap.Margin = new Thickness(5.0);                
                    stack.Children.Add(ap);

                }

                sp.Children.Add(stack);

                Canvas.SetZIndex(sp, 1000);

                DoubleAnimation da = new DoubleAnimation();
                Storyboard sb = new Storyboard();

                da.Duration = new Duration(TimeSpan.FromSeconds(2.0));
                da.From = 1.0;
                da.To = 0.0;
                da.BeginTime = new TimeSpan(0, 0, 4);
                sb.Children.Add(da);
                Storyboard.SetTarget(da, stack);
                Storyboard.SetTargetProperty(da, new PropertyPath(UIElement.OpacityProperty));

                sb.RepeatBehavior = new RepeatBehavior(1.0);
                // Registered before Begin, so sb_Completed can find the stack when the fade ends.
                this.storyboardTargets.Add(sb, stack);
                sb.Begin();

                sb.Completed += new EventHandler(sb_Completed);

                // Persistence is saved whenever at least one new achievement was returned.
                p.Save();
            }
        }

        /// <summary>
        /// Removes the faded stack and its map entry; once no popups remain, the panel goes back
        /// behind the chart.
        /// </summary>
        void sb_Completed(object sender, EventArgs e)
        {
            sp.Children.Remove(storyboardTargets[sender]);
            storyboardTargets.Remove(sender);

            if (sp.Children.Count == 0)
            {
                Canvas.SetZIndex(sp, -1000);
            }

        }

        /// <summary>
        /// X is whole seconds since startTime, so each series gets at most one point per second. A
        /// packet in the same second as the last point overwrites that point's Y instead of adding
        /// one. Example: packets at 12.3 s and 12.8 s both map to X 12, and the second value
        /// replaces the first.
        /// </summary>
        private void UpdateEsensePoints(EsenseType type, EsenseEventArgs ev, int maxPoints)
        {
            DataPoint newPoint = new DataPoint();

            TimeSpan time = ev.TimeStamp - this.startTime;
            // Rebuilding from hours, minutes and seconds drops the fraction of a second; the same
            // truncated value is shown as the session length.
            time = new TimeSpan(time.Hours, time.Minutes, time.Seconds); //Truncate milliseconds...
            this.sessionLengthText.Text = time.ToString("g");
            
            newPoint.XValue = Math.Round(time.TotalSeconds);

            DataPointCollection pc = null;

            switch (type)
            {
                case EsenseType.Attention:
                    pc = this.attentionPoints;
                    newPoint.YValue = ev.Attention;
                    break;
                case EsenseType.Meditation:
                    pc = this.meditationPoints;
                    newPoint.YValue = ev.Meditation;
                    break;
                default:
                    // Any other type returns without adding a point; the session length text has
                    // already been updated.
                    return;
            }

            if (pc.Count == 0)
            {
                pc.Add(newPoint);
            }
            else
            {
                if ((double)newPoint.XValue == (double)pc.Last<DataPoint>().XValue)
                {
                    pc.Last<DataPoint>().YValue = newPoint.YValue;
                }
                else
                {
                    pc.Add(newPoint);
                }
            }
        }

        /// <summary>
        /// Shared by both checkboxes: the sender decides which series is shown, and any other
        /// sender is ignored.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (sender == showAttentionCheckBox)
            {
                this.attentionSeries.Enabled = true;
            }
            else if (sender == showMeditationCheckBox)
            {
                this.meditationSeries.Enabled = true;
            }
        }

        /// <summary>
        /// Counterpart of CheckBox_Checked: hides the series that matches the sender.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender == showAttentionCheckBox)
            {
                this.attentionSeries.Enabled = false;
            }
            else if (sender == showMeditationCheckBox)
            {
                this.meditationSeries.Enabled = false;
            }
        }
    }
}
