/*
 * Charts per-day attention and meditation levels for a range of stored sessions, and lets the
 * report be saved as an image. The constructor fetches sessions from the persistence layer, sorts
 * them by start time and groups them by local calendar day. For each day it adds one time-weighted
 * average point to each of two line series, then attaches the series to the two charts. Titles,
 * axis captions and the switch-off of chart animation are applied only once the control has
 * loaded.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Visifire.Charts;
using System.Windows.Media.Effects;
using BrainYogaJournal.Localization;
using BrainYogaJournal.Helpers;
using Alchemy.Windows.Controls;
using PersistenceLayer;

namespace BrainYogaJournal
{
    public partial class SessionReportControl : UserControl
    {
        public SessionReportControl(Persistence p, DateTime date1, DateTime date2)
        {
            // Required to initialize variables
            InitializeComponent();
            this.p = p;

            // selectedDate1 ends up as the earlier of the two dates, whatever order they arrive
            // in.
            if (date1 < date2)
            {
                this.selectedDate1 = date1;
                this.selectedDate2 = date2;
            }
            else
            {
                this.selectedDate2 = date1;
                this.selectedDate1 = date2;
            }


            // Marks right-clicks as handled, so they stop at this control and go no further up the
            // element tree.
            this.MouseRightButtonDown += (sender, args) => { args.Handled = true; };

            AttentionSeries.RenderAs = RenderAs.Line;
            AttentionSeries.Color = new SolidColorBrush(Color.FromArgb(255,252,71,99));

            
            MeditationSeries.RenderAs = RenderAs.Line;
            MeditationSeries.Color = new SolidColorBrush(Color.FromArgb(255,47,151,255));

            SessionList sessions = p.ReturnAllFromDateRange(date1,date2);

            // Sorting by start time first makes the grouped days, and so the chart points, come
            // out in date order.
            sessions.UserData.Sort(( GlobalPersistence item1, GlobalPersistence item2 ) =>
            {
                return item1.SessionStart.CompareTo(item2.SessionStart);
            });

            // Days are taken in local time, so a session stored near midnight UTC is counted on
            // the user's own calendar day.
            var dailySessions = from session in sessions.UserData
                                group session by session.SessionStart.ToLocalTime().Date;

            foreach (var group in dailySessions)
            {
                DataPoint attentionPoint = new DataPoint();
                attentionPoint.XValue = group.Key.ToLocalTime();

                DataPoint meditationPoint = new DataPoint();
                meditationPoint.XValue = group.Key.ToLocalTime();

                double totalMeditation = 0;
                double totalAttention = 0;
                double totalTime = 0;
                
                // Each session's average is weighted by its length in seconds, so longer sessions
                // count for more. For example, a 60 s session averaging 40 and a 120 s session
                // averaging 70 give (2400 + 8400) / 180 = 60, not the plain mean of 55.
                foreach (GlobalPersistence s in group)
                {
                    totalAttention += s.AttentionData.Average * s.SessionLength.TotalSeconds;
                    totalMeditation += s.MeditationData.Average * s.SessionLength.TotalSeconds;
                    totalTime += s.SessionLength.TotalSeconds;
                }

                attentionPoint.YValue = totalAttention / totalTime;
                meditationPoint.YValue = totalMeditation / totalTime;

                AttentionSeries.DataPoints.Add(attentionPoint);
                MeditationSeries.DataPoints.Add(meditationPoint);
              
            }


            // Hooks the print button's hover and focus effects to the shared toolbar animation
            // handlers.
            InitializeButtonAnimations();

            attentionChart.Series.Add(AttentionSeries);
            attentionChart.ScrollingEnabled = false;



            meditationChart.Series.Add(MeditationSeries);
            meditationChart.ScrollingEnabled = false;



            this.Loaded += new RoutedEventHandler(SessionReportControl_Loaded);
            
        }

        void InitializeButtonAnimations()
        {
            printBtn.MouseEnter += ToolButtonAnimationHelper.ToolbarButton_MouseEnter;
            printBtn.MouseLeave += ToolButtonAnimationHelper.ToolbarButton_MouseLeave;
            printBtn.LostFocus += ToolButtonAnimationHelper.ToolbarButton_LostFocus;

            

        }

        /// <summary>
        /// Adds the localized title and X and Y axis captions to each chart, then turns off both
        /// initial and update animation so the charts appear fully drawn.
        /// </summary>
        void SessionReportControl_Loaded(object sender, RoutedEventArgs e)
        {
            Title attentionTitle = new Title();

            attentionTitle.Text = AppStrings.LongTermAttentionChartTitle;

            attentionChart.Titles.Add(attentionTitle);

            Axis attentionX = new Axis();

            attentionX.Title = AppStrings.LongTermAttentionChartAxisXTitle;

            attentionChart.AxesX.Add(attentionX);

            Axis attentionY = new Axis();

            attentionY.Title = AppStrings.LongTermAttentionChartAxisYTitle;

            attentionChart.AxesY.Add(attentionY);

            Title meditationTitle = new Title();

            meditationTitle.Text = AppStrings.LongTermMeditationChartTitle;


            meditationChart.Titles.Add(meditationTitle);

            Axis meditationX = new Axis();

            meditationX.Title = AppStrings.LongTermMeditationChartAxisXTitle;

            meditationChart.AxesX.Add(meditationX);

            Axis meditationY = new Axis();

            meditationY.Title = AppStrings.LongTermMeditationChartAxisYTitle;

            meditationChart.AxesY.Add(meditationY);

            //Set all animations to off
            attentionChart.AnimatedUpdate = false;
            attentionChart.AnimationEnabled = false;
            meditationChart.AnimatedUpdate = false;
            meditationChart.AnimationEnabled = false;

        }

        /// <summary>
        /// Collapsing the print button before the capture keeps it out of the saved image of
        /// LayoutRoot; the button is shown again right after.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            printBtn.Visibility = System.Windows.Visibility.Collapsed;
            FJCoreHelper.SaveToImage(LayoutRoot);
            printBtn.Visibility = System.Windows.Visibility.Visible;
        }

        private PersistenceLayer.Persistence p;
        /// <summary>
        /// Holds the date range in ascending order; the fields are nullable, but the constructor
        /// always sets both.
        /// </summary>
        private DateTime? selectedDate1;
        private DateTime? selectedDate2;
        private DataSeries AttentionSeries = new DataSeries();
        private DataSeries MeditationSeries = new DataSeries();
    }
}
