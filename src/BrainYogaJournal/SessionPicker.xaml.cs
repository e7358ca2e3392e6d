/*
 * Builds a dialog that lists every session recorded on one selected day and keeps a memo for that
 * day. InitializeSessions reads from the Persistence passed to the second constructor, fills the
 * memo box and adds one three-column row per session. Each row holds a clock button with start
 * time and length, then meditation and attention columns that show a star score and an average.
 * Two dictionaries map each created button back to its session, so click handlers can open a
 * statistics popup or a session profile for the right row. Closing the window writes the memo back
 * under the selected date and saves it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Alchemy.Windows.Controls;
using Alchemy.Hardware.Neurosky.ThinkGear;
using PersistenceLayer;


namespace BrainYogaJournal
{
    public partial class SessionPicker : ChildWindow
    {
        /// <summary>
        /// Clock button of each row mapped to that session's stored statistics; filled in
        /// InitTimeSessionTime and read by clockButton_Click.
        /// </summary>
        private Dictionary<GlassButton,GlobalPersistence> statisticalData = new Dictionary<GlassButton,GlobalPersistence>();
        /// <summary>
        /// Meditation and attention buttons of each row mapped to the session's data, read by the
        /// two eSense click handlers to build a SessionProfile.
        /// </summary>
        private Dictionary<GlassButton, SessionData> sessionDictionary = new Dictionary<GlassButton, SessionData>();
        /// <summary>
        /// Memo store: read in InitializeSessions and written in the Closing handler.
        /// </summary>
        private Persistence p;
        /// <summary>
        /// Set by InitializeSessions; used as the memo key when the window closes.
        /// </summary>
        DateTime selectedDate;

        /// <summary>
        /// Expander heights applied by memoField_Expanded (250) and memoField_Collapsed (23).
        /// </summary>
        private int maxMemoBoxHeight = 250;
        private int minMemoBoxHeight = 23;

        public SessionPicker()
        {
            InitializeComponent();
            this.Closing += new EventHandler<System.ComponentModel.CancelEventArgs>(SessionPicker_Closing);
            // Right-button presses are marked handled so they go no further than this window.
            this.MouseRightButtonDown += delegate(Object sender, MouseButtonEventArgs args)
            {
                args.Handled = true;
            };
        }

        /// <summary>
        /// Needed whenever InitializeSessions runs or the window closes, since both use p.
        /// </summary>
        public SessionPicker(Persistence p)
        {
            InitializeComponent();
            this.p = p;
            this.Closing += new EventHandler<System.ComponentModel.CancelEventArgs>(SessionPicker_Closing);
            this.MouseRightButtonDown += delegate(Object sender, MouseButtonEventArgs args)
            {
                args.Handled = true;
            };

        }

        /// <summary>
        /// Runs on every close, whichever button caused it, because DialogResult is not checked;
        /// the memo is stored for selectedDate and the store saved.
        /// </summary>
        void SessionPicker_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            p.CreateOrEditMemo(this.MemoText.Text, this.selectedDate);
            p.Save();
        }
    
        /// <summary>
        /// Precondition: sl.SessionData needs at least as many entries as sl.UserData, since both
        /// are indexed by i up to UserData.Count. Rows are appended to sessionStackPanel without
        /// clearing it first.
        /// </summary>
        public void InitializeSessions(DateTime selectedDate, SessionList sl)
        {
            this.Title = selectedDate.ToLongDateString();
            this.expanderLabel.Text = Localization.AppStrings.MemoText;
            this.selectedDate = selectedDate;
            // With an empty session list, only the title, memo label and memo text are filled.
            this.MemoText.Text = p.MemoDataString(selectedDate);
            
            for (int i = 0; i < sl.UserData.Count; ++i)
            {
                GlobalPersistence gp = sl.UserData[ i ];
                SessionData ss = sl.SessionData[i];
                Grid grid = this.InitSessionGrid();
                StackPanel timeAndSessionLength = InitTimeSessionTime(gp);
                // Column 0 is time, 1 meditation, 2 attention, matching the three columns from
                // InitSessionGrid.
                Grid.SetColumn(timeAndSessionLength, 0);
                StackPanel meditation = InitEsenseInfo(gp, ss, EsenseType.Meditation);
                Grid.SetColumn(meditation, 1);
                StackPanel attention = InitEsenseInfo( gp, ss, EsenseType.Attention);
                Grid.SetColumn(attention, 2);                
               

                grid.Children.Add(timeAndSessionLength);                
                grid.Children.Add(meditation);
                grid.Children.Add(attention);
                this.sessionStackPanel.Children.Add(grid);
            }
        }

        /// <summary>
        /// Three columns with equal star weights (0.33 each), so each takes a third of the row
        /// width.
        /// </summary>
        private Grid InitSessionGrid()
        {           
            Grid g = new Grid();
            for (int i = 0; i < 3; ++i)
            {
                ColumnDefinition c = new ColumnDefinition();
                c.Width = new GridLength(0.33, GridUnitType.Star);
                g.ColumnDefinitions.Add(c);

            }
            return g;
        }

        /// <summary>
        /// Builds column 0 of a row: clock button, then start time, then length.
        /// </summary>
        private StackPanel InitTimeSessionTime(GlobalPersistence gp)
        {

           

            StackPanel sp = new StackPanel();
            GlassButton clockButton = new GlassButton();
            // Each call creates a new button, so this key is never a duplicate.
            this.statisticalData.Add(clockButton, gp);


            ToolTipService.SetToolTip(clockButton, Localization.AppStrings.ClockButtonToolTip);
            clockButton.Style = Application.Current.Resources["SessionPickerButtonStyle"] as Style;

            Grid g = new Grid();
            // The "on" image is stacked over the "off" image in the same cell and starts fully
            // transparent.
            Image off = new Image();
            off.Stretch = Stretch.Uniform;
            off.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/Buttons/Button_Clock_Off.png", UriKind.Relative));
            Image on = new Image();
            on.Stretch = Stretch.Uniform;
            on.Opacity = 0;
            on.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/Buttons/Button_Clock_On.png", UriKind.Relative));
            g.Children.Add(off);
            g.Children.Add(on);
            clockButton.Content = g;


            InitializeButtonAnimationEvents(clockButton);

            clockButton.Click += new RoutedEventHandler(clockButton_Click);
            TextBlock sessionStartTime = new TextBlock();
            // SessionStart is converted to local time before being shown in short time format.
            sessionStartTime.Text = Localization.AppStrings.sessionStartLabel + " " + gp.SessionStart.ToLocalTime().ToShortTimeString(); 
            sessionStartTime.Style = Application.Current.Resources["SessionPickerTextBoxStyle"] as Style;


            TextBlock sessionLength = new TextBlock();
            sessionLength.Style = Application.Current.Resources["SessionPickerTextBoxStyle"] as Style;
            // "F0" prints whole minutes, so a 100-second session (1.67 minutes) shows as 2.
            sessionLength.Text = Localization.AppStrings.sssionLengthLabel + " " + gp.SessionLength.TotalMinutes.ToString("F0") + " " + Localization.AppStrings.labelMinutesAbbreviated;

            sp.Children.Add(clockButton);
            sp.Children.Add(sessionStartTime);
            sp.Children.Add(sessionLength);
            return sp;
        }
        private void InitializeButtonAnimationEvents(GlassButton button)
        {
            button.MouseEnter += new MouseEventHandler(Helpers.ToolButtonAnimationHelper.ToolbarButton_MouseEnter);
            button.MouseLeave += new MouseEventHandler(Helpers.ToolButtonAnimationHelper.ToolbarButton_MouseLeave);
        }

        /// <summary>
        /// The sender is the clock button that was registered in statisticalData when its row was
        /// built.
        /// </summary>
        private void clockButton_Click(object sender, RoutedEventArgs e)
        {
            GlobalPersistence g = this.statisticalData[(GlassButton)sender];
            StatisticsPopup sp = new StatisticsPopup(g.AttentionData, g.MeditationData);
            sp.Show();
        }

        /// <summary>
        /// Shrinks the session's average toward a prior of 50, weighted as if it were 10 extra
        /// points, and then maps the result to 1 to 5 stars. The more points there are, the less
        /// the prior pulls.
        /// </summary>
        private int CalculateScore(float average, int numPoints)
        {
            Int32 AveragePrior = 10;
            Single AveragePriorValue = 50;
            Int32 FiveStarsAverage = 70;
            Int32 FourStarsAverage = 55;
            Int32 ThreeStarsAverage = 45;
            Int32 TwoStarsAverage = 30;
            // Example: average 80 over 30 points gives (2400 + 500) / 40 = 72.5. With 0 points the
            // result is exactly 50, which scores 3 stars.
            Single AdjustedAverage = ((average * numPoints) + (AveragePrior * AveragePriorValue)) / (numPoints + AveragePrior);
            Int32 stars;

            // Thresholds are strict, so an adjusted average of exactly 70 gets 4 stars, not 5.
            if (AdjustedAverage > FiveStarsAverage) stars = 5;
            else if (AdjustedAverage > FourStarsAverage) stars = 4;
            else if (AdjustedAverage > ThreeStarsAverage) stars = 3;
            else if (AdjustedAverage > TwoStarsAverage) stars = 2;
            else stars = 1;

            return stars;

        }

        
        /// <summary>
        /// Builds the meditation or attention column of a row. The chosen eSense type picks which
        /// statistics, handler, tooltip and images are used. Any other type gets empty
        /// StatisticalData and no click handler.
        /// </summary>
        private StackPanel InitEsenseInfo(GlobalPersistence gp, SessionData ss, EsenseType et)
        {
            


            StackPanel sp = new StackPanel();

            StatisticalData ESenseData ;
            if (et == EsenseType.Attention)
            {
                ESenseData = gp.AttentionData;
            }
            else if (et == EsenseType.Meditation)
            {
                ESenseData = gp.MeditationData;
            }
            else
            {
                ESenseData = new StatisticalData();
            }

            GlassButton eyeButton = new GlassButton();
            eyeButton.Style = Application.Current.Resources["SessionPickerButtonStyle"] as Style;
            // Keyed by the new button so the click handler can recover this row's session.
            this.sessionDictionary.Add(eyeButton, ss);


            Grid g = new Grid();
            eyeButton.Content = g;
            Image off = new Image();
            off.Stretch = Stretch.Uniform;
            off.Opacity = 1;
            Image on = new Image();
            on.Stretch = Stretch.Uniform;
            on.Opacity = 0;
            g.Children.Add(off);
            g.Children.Add(on);

            // Hover handlers are attached whatever the eSense type.
            this.InitializeButtonAnimationEvents(eyeButton);

            TextBlock averageText = new TextBlock();
            averageText.Text = Localization.AppStrings.averageLabel + " " + 
                ESenseData.WeightedAverage.ToString("F0");
            averageText.Style = Application.Current.Resources["SessionPickerTextBoxStyle"] as Style;

            TextBlock score = new TextBlock();
            score.Style = Application.Current.Resources["SessionPickerTextBoxStyle"] as Style;
            // Session length in whole seconds is used as the point count. Example: a 300-second
            // session averaging 40 gives (12000 + 500) / 310 ≈ 40.3, which is 2 stars.
            Int32 rating = this.CalculateScore(ESenseData.WeightedAverage, (Int32)gp.SessionLength.TotalSeconds);
            score.Text = "Score:";
            StarRating starRating = new StarRating();
            // The 1 to 5 result is cast straight to Ratings.
            starRating.SetRating((Ratings)rating);
            starRating.VerticalAlignment = VerticalAlignment.Center;
            starRating.HorizontalAlignment = HorizontalAlignment.Center;
            starRating.Height = 15;
            starRating.Style = (Style)Application.Current.Resources["StarRatingTheme"];

            sp.Children.Add(eyeButton);
            sp.Children.Add(starRating);
            sp.Children.Add(averageText);
            // The handler, tooltip and image sources are set after the shared parts. The images
            // are already in the button's grid, so setting Source here is enough.
            if (et == EsenseType.Attention)
            {
                eyeButton.Click += new RoutedEventHandler(AttentionButton_Click);
                ToolTipService.SetToolTip(eyeButton, Localization.AppStrings.EyeButtonToolTip);
                off.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/Buttons/Button_Attention_Off.png", UriKind.Relative));
                on.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/Buttons/Button_Attention_On.png", UriKind.Relative));
                

            }
            else if (et == EsenseType.Meditation)
            {
                eyeButton.Click += new RoutedEventHandler(meditationButton_Click);
                ToolTipService.SetToolTip(eyeButton, Localization.AppStrings.MeditatorButtonToolTip);
                off.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/Buttons/Button_Meditate_Off.png", UriKind.Relative));
                on.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/Buttons/Button_Meditate_On.png", UriKind.Relative));
            }


            
            return sp;
        }

        /// <summary>
        /// Opens the profile of the clicked row's session, focused on meditation.
        /// </summary>
        private void meditationButton_Click(object sender, RoutedEventArgs e)
        {
            GlassButton eyeButton = (GlassButton)sender;
            SessionProfile sessionProfile = new SessionProfile(this.sessionDictionary[eyeButton],EsenseType.Meditation);
            sessionProfile.Show();
        }

        /// <summary>
        /// Same as the meditation handler, but focused on attention.
        /// </summary>
        private void AttentionButton_Click(Object sender, RoutedEventArgs e)
        {
            GlassButton eyeButton = (GlassButton)sender;
            SessionProfile sessionProfile = new SessionProfile(this.sessionDictionary[eyeButton],EsenseType.Attention);
            sessionProfile.Show();
        }

        /// <summary>
        /// Setting DialogResult closes the ChildWindow, which raises Closing, so the memo is saved.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// Cancel also closes through Closing, so the memo is saved here too.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Grows the expander to 250 so the memo text box has room.
        /// </summary>
        private void memoField_Expanded(object sender, RoutedEventArgs e)
        {
            var expander = sender as Expander;
            expander.Height = maxMemoBoxHeight;
        }

        /// <summary>
        /// Shrinks the expander back to 23 when the memo is hidden.
        /// </summary>
        private void memoField_Collapsed(object sender, RoutedEventArgs e)
        {
            var expander = sender as Expander;
            expander.Height = minMemoBoxHeight;
        }
    }
}
