/*
 * Runs the journal's home page: a calendar that marks the days holding recorded sessions or memos,
 * a toolbar that swaps the calendar for a recorder control, and dialogs for review reports,
 * achievements, language settings, tips and update checks. All session, memo and achievement data
 * comes from the shared Persistence resource. UpdateCalendarSessions rebuilds the day icons when
 * the page loads, when the month changes, when a session picker closes and when a recording
 * returns through RecorderToMainPage, which also checks achievements and saves. An update check
 * can start on its own after thirty days or from the logo button. Either path sets
 * checkingforUpdates, which blocks closing the out-of-browser window until that path's completion
 * handling clears it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Alchemy.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using PersistenceLayer;
using BrainYogaJournal;
using Alchemy.Helpers;
using Alchemy.Hardware.Neurosky.ThinkGear;
using BrainYogaJournal.Helpers;
using BrainYogaJournal.Localization;


namespace BrainYogaJournal
{
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// Shared store for sessions, memos, achievements and the last update check time, taken
        /// from the application resources under the key "Persistance"; every read and the one Save
        /// in this page go through it.
        /// </summary>
        private Persistence calendarPersistance = (Persistence)Application.Current.Resources["Persistance"];
        /// <summary>
        /// Maps each running achievement fade Storyboard to the panel it animates, so sb_Completed
        /// can find the panel from the storyboard passed as sender and remove it.
        /// </summary>
        Dictionary<Object, UIElement> storyboardTargets = new Dictionary<object, UIElement>();
        /// <summary>
        /// One tips window is created with the page and shown again on every click, so it is not
        /// rebuilt each time.
        /// </summary>
        MeditationTipsWindow meditationTipsPopup = new MeditationTipsWindow();
        /// <summary>
        /// Stays null until MainPage_Loaded builds it from the saved achievement dictionary;
        /// CheckAchievements uses it, so that method must not run before the page has loaded.
        /// </summary>
        JournalAchievements journalAchievements;

        /// <summary>
        /// Set only when running out of browser; in the browser it stays null and no closing guard
        /// is attached.
        /// </summary>
        Window mainWindow;

        /// <summary>
        /// True from the start of an automatic or manual update check until its completion handling
        /// resets it; MainWindow_Closing reads it to refuse closing in the meantime.
        /// </summary>
        private bool checkingforUpdates;

        public MainPage()
        {
            this.InitializeComponent();
            // Hover and focus animations are attached here, once per page, before any Loaded work
            // runs.
            InitializeButtonAnimationEvents();
            SelectLogoImage();
            // Calendar filling, achievement setup and the automatic update check all wait for
            // Loaded instead of running in the constructor.
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);

            this.MouseRightButtonDown += new MouseButtonEventHandler(MainPage_MouseRightButtonDown);
            
            // The main window and its Closing event are only used out of browser, so the closing
            // guard is hooked only in that mode.
            if (Application.Current.IsRunningOutOfBrowser){

                mainWindow = Application.Current.MainWindow;
                mainWindow.Closing += new EventHandler<ClosingEventArgs>(MainWindow_Closing);
            }
        }

        private void MainPage_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the right-button press handled stops it from bubbling on, which in
            // Silverlight keeps the default plugin context menu from appearing over the page.
            e.Handled = true;
        }

        // Checking for updates takes awhile, we need to warn the user and possibly
        // cancel the operation.
        private void MainWindow_Closing(object sender, ClosingEventArgs e)
        {
            if(checkingforUpdates)
            {
                // The box is informational only: it shows the checking and please-wait text, the
                // close button stays and the cancel button is hidden.
                CustomMessageBox cMsgBox = new CustomMessageBox();
                cMsgBox.Message = AppStrings.CheckingForUpdates + Environment.NewLine + AppStrings.PleaseWait + AppStrings.CantCloseUpdate;
                cMsgBox.HasCloseButton = true;
                cMsgBox.CancelButton.Visibility = Visibility.Collapsed;
                cMsgBox.Show();

                e.Cancel = true; // We need to warn the user that they cannot cancel right now.
            }
        }

        void SelectLogoImage()
        {
            // en_US is tested against the full name of the thread's current culture, while the
            // Chinese and Korean branches test the neutral culture that ResourceHelper returns, so
            // a specific culture it maps to one of those names picks that language's logo.
            System.Globalization.CultureInfo cultureInfo = ResourceHelper.GetNeutralCulture(System.Threading.Thread.CurrentThread.CurrentCulture);
            if (System.Threading.Thread.CurrentThread.CurrentCulture.Name == Localization.SupportedLanguages.en_US)
            {
                // Each branch sets both images: offLogoImage gets the white logotype and
                // onLogoImage the glow version, so the two always belong to the same language.
                offLogoImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/BrainYogaJournal;component/Images/Logos/Logotype_en_US_White.png", UriKind.Relative));
                onLogoImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/BrainYogaJournal;component/Images/Logos/Logotype_en_US_Glow.png", UriKind.Relative));
            }
            else if (cultureInfo.Name == Localization.SupportedLanguages.zh_Hans)
            {
                offLogoImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/BrainYogaJournal;component/Images/Logos/Logotype_zh_Hans_White.png", UriKind.Relative));
                onLogoImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/BrainYogaJournal;component/Images/Logos/Logotype_zh_Hans_Glow.png", UriKind.Relative));
            }
            else if (cultureInfo.Name == Localization.SupportedLanguages.zh_Hant)
            {
                offLogoImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/BrainYogaJournal;component/Images/Logos/Logotype_zh_Hant_White.png", UriKind.Relative));
                onLogoImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/BrainYogaJournal;component/Images/Logos/Logotype_zh_Hant_Glow.png", UriKind.Relative));
            }
            else if (cultureInfo.Name == Localization.SupportedLanguages.ko)
            {
                // The Korean images use the Logo_ file prefix rather than Logotype_, so their
                // names differ from the other languages.
                offLogoImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/BrainYogaJournal;component/Images/Logos/Logo_ko_White.png", UriKind.Relative));
                onLogoImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/BrainYogaJournal;component/Images/Logos/Logo_ko_Glow.png", UriKind.Relative));
            }
            else
            {
                // Any culture not matched above falls back to the same en_US images as the first
                // branch.
                offLogoImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/BrainYogaJournal;component/Images/Logos/Logotype_en_US_White.png", UriKind.Relative));
                onLogoImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/BrainYogaJournal;component/Images/Logos/Logotype_en_US_Glow.png", UriKind.Relative));
            }
        }


        /// <summary>
        /// Every toolbar button, the logo included, gets the same three shared handlers from
        /// ToolButtonAnimationHelper; a new toolbar button only animates if it is wired here too.
        /// </summary>
        private void InitializeButtonAnimationEvents()
        {
            BeginSession.MouseEnter += ToolButtonAnimationHelper.ToolbarButton_MouseEnter;
            BeginSession.MouseLeave += ToolButtonAnimationHelper.ToolbarButton_MouseLeave;
            BeginSession.LostFocus += ToolButtonAnimationHelper.ToolbarButton_LostFocus;

            StopSession.MouseEnter += ToolButtonAnimationHelper.ToolbarButton_MouseEnter;
            StopSession.MouseLeave += ToolButtonAnimationHelper.ToolbarButton_MouseLeave;
            StopSession.LostFocus += ToolButtonAnimationHelper.ToolbarButton_LostFocus;

            BeginReview.MouseEnter += ToolButtonAnimationHelper.ToolbarButton_MouseEnter;
            BeginReview.MouseLeave += ToolButtonAnimationHelper.ToolbarButton_MouseLeave;
            BeginReview.LostFocus += ToolButtonAnimationHelper.ToolbarButton_LostFocus;

            meditationTips.MouseEnter += ToolButtonAnimationHelper.ToolbarButton_MouseEnter;
            meditationTips.MouseLeave += ToolButtonAnimationHelper.ToolbarButton_MouseLeave;
            meditationTips.LostFocus += ToolButtonAnimationHelper.ToolbarButton_LostFocus;

            meditationCalendarHomePage.MouseEnter += ToolButtonAnimationHelper.ToolbarButton_MouseEnter;
            meditationCalendarHomePage.MouseLeave += ToolButtonAnimationHelper.ToolbarButton_MouseLeave;
            meditationCalendarHomePage.LostFocus += ToolButtonAnimationHelper.ToolbarButton_LostFocus;

            settingsButton.MouseEnter += ToolButtonAnimationHelper.ToolbarButton_MouseEnter;
            settingsButton.MouseLeave += ToolButtonAnimationHelper.ToolbarButton_MouseLeave;
            settingsButton.LostFocus += ToolButtonAnimationHelper.ToolbarButton_LostFocus;

            achievementssButton.MouseEnter += ToolButtonAnimationHelper.ToolbarButton_MouseEnter;
            achievementssButton.MouseLeave += ToolButtonAnimationHelper.ToolbarButton_MouseLeave;
            achievementssButton.LostFocus += ToolButtonAnimationHelper.ToolbarButton_LostFocus;

            logoButton.MouseEnter += ToolButtonAnimationHelper.ToolbarButton_MouseEnter;
            logoButton.MouseLeave += ToolButtonAnimationHelper.ToolbarButton_MouseLeave;
            logoButton.LostFocus += ToolButtonAnimationHelper.ToolbarButton_LostFocus;
        }
        

        void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The calendar's template is applied first so its day items can be fetched with
            // GetCalendarItem by the fill that follows.
            calendar1.ApplyTemplate();

            // The handler is attached before the first fill, so every later month change or date
            // selection reaches calendar1_PropertyChanged.
            calendar1.PropertyChanged += new PropertyChangedEventHandler(calendar1_PropertyChanged);
            UpdateCalendarSessions();
            journalAchievements = new JournalAchievements(calendarPersistance.JournalAchievementDictionary);

            // Check for updates...
            if (DateTime.UtcNow - calendarPersistance.LastUpdateCheck > new TimeSpan(30,0,0,0)) // One month has passed without a check. ...
            {
                // The check time is stored before the check starts, whatever its outcome; it
                // reaches storage only when calendarPersistance.Save runs. For example, a last
                // check 31 days ago starts a check, while one exactly 30 days ago does not,
                // because the test is strictly greater than 30 days.
                calendarPersistance.LastUpdateCheck = DateTime.UtcNow;
                // The logo button starts the manual check, so it is disabled while the automatic
                // one runs to keep the two from overlapping.
                logoButton.IsEnabled = false;
                checkingforUpdates = true;
                // Removing before adding keeps at most one subscription: delegates to the same
                // instance method compare equal, so removing a new delegate instance drops an
                // earlier one.
                BrainYogaJournalApplication.Current.CheckAndDownloadUpdateCompleted -= new CheckAndDownloadUpdateCompletedEventHandler(Current_CheckAndDownloadUpdateCompleted);
                BrainYogaJournalApplication.Current.CheckAndDownloadUpdateCompleted += new CheckAndDownloadUpdateCompletedEventHandler(Current_CheckAndDownloadUpdateCompleted);
                BrainYogaJournalApplication.Current.CheckAndDownloadUpdateAsync();
            }
        }

        /// <summary>
        /// Completion of the automatic check: it reports only when an update was downloaded and
        /// stays silent otherwise, then re-enables the logo button and clears checkingforUpdates so
        /// the window may close again.
        /// </summary>
        void Current_CheckAndDownloadUpdateCompleted(object sender, CheckAndDownloadUpdateCompletedEventArgs e)
        {
            // Only the automatic check answers here, so a later manual check gets its own box.
            BrainYogaJournalApplication.Current.CheckAndDownloadUpdateCompleted -= new CheckAndDownloadUpdateCompletedEventHandler(Current_CheckAndDownloadUpdateCompleted);
            if (e.UpdateAvailable)
            {
                CustomMessageBox cMsgBox = new CustomMessageBox();
                cMsgBox.CancelButton.Visibility = Visibility.Collapsed;
                // The enlarged font and hidden cancel button match the other update boxes on this
                // page, leaving a single acknowledgement button.
                cMsgBox.messageTextBlock.FontSize = 16;
                cMsgBox.MessageBoxTitle = AppStrings.UpdateInstalledTitle;
                cMsgBox.Message = AppStrings.UpdateInstalled;
                cMsgBox.Show();
            }
            
            logoButton.IsEnabled = true;
            checkingforUpdates = false;

        }

        void calendar1_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both property names arrive through the same PropertyChanged event; a month change
            // repaints the icons and a date selection opens the picker for that day.
            if (e.PropertyName == "CurrentMonth")
                UpdateCalendarSessions();
            if (e.PropertyName == "SelectedDate")
                ShowSessionPicker();
        }

        private void ShowSessionPicker()
        {
            SessionList sessionList;
            SessionPicker sp;
            DateTime date;

            date = calendar1.SelectedDate;
            // The picker gets every session and memo stored for the selected date, plus the
            // persistence object itself.
            sessionList = calendarPersistance.ReturnAllFromDate(date);
            sp = new SessionPicker(calendarPersistance);
            // Closed triggers a full icon refresh, so changes made through the picker show up on
            // the calendar.
            sp.Closed += new EventHandler(sp_Closed);
            sp.InitializeSessions(calendar1.SelectedDate, sessionList);
            sp.Show();
        }

        void sp_Closed(object sender, EventArgs e)
        {
            UpdateCalendarSessions();
        }

        /// <summary>
        /// The values act as bit flags: memodata | sessiondata equals 3, the combined case that
        /// GetImage matches and that UpdateCalendarSessions builds with |=.
        /// </summary>
        private enum CalendarContents
        {
            none = 0,
            sessiondata = 1,
            memodata = 2
        }

        /// <summary>
        /// Returns a pair of icons for a day's contents, index 0 the off image and index 1 the on
        /// image, for flags 1, 2 or 3. For none or any other value both slots stay null;
        /// UpdateCalendarSessions only passes values from its own map, which are always 1, 2 or 3.
        /// </summary>
        private Image[] GetImage(CalendarContents c)
        {
            Image[] icons = new Image[2]; 

            switch (c)
            {
                case CalendarContents.sessiondata:
                    for (int i = 0; i < 2; i++)
                    {
                        Image iconImage = new Image();
                        
                        if (i == 0)
                        {
                            iconImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/CalendarIcons/CalendarIcon_Meditate_Off.png", UriKind.Relative));
                        }
                        else
                        {
                            iconImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/CalendarIcons/CalendarIcon_Meditate_On.png", UriKind.Relative));
                        }
                        iconImage.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        iconImage.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        iconImage.Stretch = System.Windows.Media.Stretch.Uniform;
                        icons[i] = iconImage;
                    }
                    break;
                case CalendarContents.memodata:
                    for (int i = 0; i < 2; i++)
                    {
                        Image iconImage = new Image();
                        if (i == 0)
                        {
                            iconImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/CalendarIcons/CalendarIcon_Memo_Off.png", UriKind.Relative));
                        }
                        else
                        {
                            iconImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/CalendarIcons/CalendarIcon_Memo_On.png", UriKind.Relative));
                        }
                        iconImage.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        iconImage.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        iconImage.Stretch = System.Windows.Media.Stretch.Uniform;
                        icons[i] = iconImage;
                    }
                    break;
                // A day holding both a session and a memo has value 3 and gets the combined
                // meditate-and-memo pair.
                case CalendarContents.memodata | CalendarContents.sessiondata:
                    for (int i = 0; i < 2; i++)
                    {
                        Image iconImage = new Image();
                        if (i == 0)
                        {
                            iconImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/CalendarIcons/CalendarIcon_MeditateMemo_Off.png", UriKind.Relative));
                        }
                        else
                        {
                            iconImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/CalendarIcons/CalendarIcon_MeditateMemo_On.png", UriKind.Relative));
                        }
                        iconImage.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        iconImage.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        iconImage.Stretch = System.Windows.Media.Stretch.Uniform;
                        icons[i] = iconImage;
                    }
                    break;

                // No images are created here, so the caller would receive an array of two nulls.
                case CalendarContents.none:
                default:
                    break;
            }
            return icons;
        }

        /// <summary>
        /// Builds a map from local date to content flags over every day the calendar grid shows,
        /// resets each shown day, then puts icons, hover handlers and any memo tooltip on the days
        /// in the map.
        /// </summary>
        public void UpdateCalendarSessions()
        {
            SessionList sessionList;
            Dictionary<DateTime, CalendarContents> sessionsWithMemosDictionary = new Dictionary<DateTime, CalendarContents>();


            if (calendarPersistance != null)
            {
                // A single query fetches everything from the first to the last day the grid shows,
                // and both lists are read from that one result.
                sessionList = calendarPersistance.ReturnAllFromDateRange(calendar1.FirstCalendarDay, calendar1.LastCalendarDay);
                for (int i = 0; i < sessionList.UserData.Count; i++)
                {
                    // Session starts are converted to local time before the date is taken, so a
                    // session is marked on the user's local day; a start at 23:30 UTC seen at
                    // UTC+2 is 01:30 local and lands on the following day.
                    if (!sessionsWithMemosDictionary.ContainsKey(sessionList.UserData[i].SessionStart.ToLocalTime().Date))
                    {
                        sessionsWithMemosDictionary.Add(sessionList.UserData[i].SessionStart.ToLocalTime().Date, CalendarContents.sessiondata);
                    }
                }

                // Memo dates are used as stored, with no time-zone conversion, and are merged into
                // the same map.
                for (int i = 0; i < sessionList.MemosData.Count; i++)
                {
                    if (sessionsWithMemosDictionary.ContainsKey(sessionList.MemosData[i].Date))
                    {
                        // OR-ing the memo flag into a day that already has sessiondata turns 1
                        // into 3, selecting the combined icon pair.
                        sessionsWithMemosDictionary[sessionList.MemosData[i].Date] |= CalendarContents.memodata;
                    }
                    else
                    {
                        sessionsWithMemosDictionary.Add(sessionList.MemosData[i].Date, CalendarContents.memodata);
                    }
                }

                // Every shown day is reset first, so a day that no longer holds data loses its
                // icons, hover handlers and tooltip, and the days that do get one handler each.
                for (DateTime day = calendar1.FirstCalendarDay; day <= calendar1.LastCalendarDay; day = day.AddDays(1))
                {
                    CalendarItem dayItem = calendar1.GetCalendarItem(day);
                    // Applying the template makes ContentGridChildren available before the day's
                    // children are cleared.
                    dayItem.ApplyTemplate();
                    dayItem.ContentGridChildren.Clear();
                    dayItem.MouseEnter -= CalendarItemAnimationHelper.CalendarItem_MouseEnter;
                    dayItem.MouseLeave -= CalendarItemAnimationHelper.CalendarItem_MouseLeave;
                    dayItem.LostFocus -= CalendarItemAnimationHelper.CalendarItem_LostFocus;
                    ToolTipService.SetToolTip(dayItem, null);
                }

                foreach (KeyValuePair<DateTime, CalendarContents> kvp in sessionsWithMemosDictionary)
                {
                    DateTime date;
                    Image[] icons;
                    CalendarItem calendarItem;
                    string memoPreview;

                    date = kvp.Key;
                    // Values in the map are always 1, 2 or 3, so both icon slots are filled here.
                    icons = GetImage(kvp.Value);
                    calendarItem = calendar1.GetCalendarItem(date);
                    calendarItem.ApplyTemplate();
                    calendarItem.ContentGridChildren.Clear();
                    // Each day starts showing its off icon with the on icon stacked in the same
                    // grid at zero opacity.
                    icons[0].Opacity = 1;
                    icons[1].Opacity = 0;
                    foreach (Image icon in icons)
                    {
                        calendarItem.ContentGridChildren.Add(icon);
                    }

                    // Ideally these would be specified by overriding OnMouseEnter in the CalendarItem control, as can be seen in the 
                    // Calendar source code. As the control does not have methods virtual, the option of overriding is moot. 
                    calendarItem.MouseEnter += CalendarItemAnimationHelper.CalendarItem_MouseEnter;
                    calendarItem.MouseLeave += CalendarItemAnimationHelper.CalendarItem_MouseLeave;
                    calendarItem.LostFocus += CalendarItemAnimationHelper.CalendarItem_LostFocus;
                    
                    // A tooltip is set only when the memo text for that day is non-empty, so days
                    // holding only sessions get none.
                    memoPreview = calendarPersistance.MemoDataString(calendarItem.Date);
                    if(memoPreview != null && memoPreview != "")
                        ToolTipService.SetToolTip(calendarItem, memoPreview);
                }

            }
        }

        // =============================================================
        // ===============   Navigation Commands   ================
        // =============================================================
        private void BeginSession_Click(object sender, RoutedEventArgs e)
        {
            // Swaps the page to the recorder and starts a recording straight away.
            MainPageToRecorderPage();
        }

        private void BeginReview_Click(object sender, RoutedEventArgs e)
        {
            DateRangePicker dp;
            dp = new DateRangePicker();

            // The picker's result is handled in Closing rather than Closed so an incomplete range
            // can cancel the close and keep the picker open.
            dp.Closing += new EventHandler<System.ComponentModel.CancelEventArgs>(dp_Closing);
            dp.Show();
        }

        void dp_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DateRangePicker dp = sender as DateRangePicker;
            DateTime thisDate1;
            DateTime thisDate2;
            ChildWindow cw;

            // Only a true dialog result builds a report; false or null lets the picker close with
            // nothing else happening.
            if (dp.DialogResult == true && dp.DialogResult != null)
            {
              
                // Both dates must be picked; if either is missing, the close is cancelled and an
                // error box explains why.
                if (dp.SelectedDate1 != null && dp.SelectedDate2 != null)
                {
                    // The two dates are ordered so the title and the report always run earliest to
                    // latest. Picking the 10th and then the 3rd gives the 3rd to the 10th.
                    if (dp.SelectedDate1 > dp.SelectedDate2)
                    {
                        thisDate1 = dp.SelectedDate2.Value;
                        thisDate2 = dp.SelectedDate1.Value;
                    }
                    else
                    {
                        thisDate1 = dp.SelectedDate1.Value;
                        thisDate2 = dp.SelectedDate2.Value;
                    }

                    // The report opens in a new 640 by 520 child window titled with both dates in
                    // long format.
                    cw = new ChildWindow();
                    cw.Width = 640;
                    cw.Height = 520;

                    cw.Title = AppStrings.ProgressReportTitle + " " + thisDate1.ToLongDateString() + " - " + thisDate2.ToLongDateString();

                    cw.Content = new SessionReportControl(calendarPersistance, thisDate1, thisDate2);
                    cw.Show();
                    return;
                }
                else
                {
                    // Cancelling here keeps the picker on screen so the user can finish the range.
                    e.Cancel = true;
                    CustomMessageBox cmb = new CustomMessageBox();
                    cmb.Message = AppStrings.ValidDateRangeError;
                    cmb.Title = AppStrings.InvalidDateSelected;
                    cmb.CancelButton.Visibility = Visibility.Collapsed;
                    cmb.Width = 300;
                    cmb.Show();
                }

            } 
        }

        void StopSessionClick(object sender, RoutedEventArgs e)
        {
            // Only tells the recorder to stop; this handler does not switch the page back.
            recorderControl.StopSession();
        }

        /// <summary>
        /// Reverses MainPageToRecorderPage's visibility changes. Achievements are checked before
        /// the calendar refresh, and any new ones are saved with the popups they raise.
        /// </summary>
        public void RecorderToMainPage()
        {
            CheckAchievements();
            UpdateCalendarSessions();
            BeginSession.Visibility = Visibility.Visible;
            StopSession.Visibility = Visibility.Collapsed;
            BeginReview.Visibility = Visibility.Visible;
            settingsButton.Visibility = Visibility.Visible;
            recorderControl.Visibility = Visibility.Collapsed;
            calendar1.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Hides the calendar, review and settings controls while recording, leaving only the stop
        /// button and the recorder, then starts the session.
        /// </summary>
        private void MainPageToRecorderPage()
        {
            BeginSession.Visibility = Visibility.Collapsed;
            StopSession.Visibility = Visibility.Visible;
            BeginReview.Visibility = Visibility.Collapsed;
            settingsButton.Visibility = Visibility.Collapsed;
            calendar1.Visibility = Visibility.Collapsed;
            recorderControl.Visibility = Visibility.Visible;
            recorderControl.BeginSession();
        }
        
        private void CheckAchievements()
        {
            // Look for newly earned achievements
            SessionList sessList;
            List<MindsetJournalAchievements> achievementsEarned;
            AchievementPopup ap;
            // Popups stack in a panel anchored to the bottom with a 100-pixel bottom margin, so
            // several new achievements appear together.
            StackPanel sp = new StackPanel();
            sp.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            sp.Margin = new Thickness(0, 0, 0, 100);

            // All stored sessions are passed, so achievements are judged against the whole
            // history, not just the latest recording.
            sessList = calendarPersistance.ReturnAll();

            achievementsEarned = journalAchievements.CheckAchievements(sessList);

            bool mindsetFor24Hours;

            mindsetFor24Hours = false;
            // Special Case for Mindset23/24.
            if (calendarPersistance.AchievementDictionary[StandardAchievements.Warning] == false)
            {
                if (calendarPersistance.MindsetUsed24Hours)
                {
                    calendarPersistance.AddAchievement(StandardAchievements.Warning);
                    mindsetFor24Hours = true;
                }
            }

            // When nothing new was earned, no panel is added, no animation runs and nothing is
            // saved.
            if (achievementsEarned.Count > 0 || mindsetFor24Hours)
            {
                if (mindsetFor24Hours)
                {
                    // The Warning popup is added first, so it sits above the other popups in the
                    // stack.
                    ap = new AchievementPopup(StandardAchievements.Warning, false);
                    ap.Margin = new Thickness(5);
                    sp.Children.Add(ap);
                }

                foreach (MindsetJournalAchievements achievement in achievementsEarned)
                {
                    ap = new AchievementPopup(achievement, false);
                    ap.Margin = new Thickness(5);
                    sp.Children.Add(ap);
                }

                // The panel goes into grid column 1 with a z-index of 1000 so it draws over the
                // other content.
                LayoutRoot.Children.Add(sp);
                Grid.SetColumn(sp, 1);
                Canvas.SetZIndex(sp, 1000);

                DoubleAnimation animation;
                Storyboard sb;

                // The fade holds full opacity for 4 seconds, then goes from 1 to 0 over 2 seconds,
                // so Completed fires about 6 seconds after Begin.
                animation = new DoubleAnimation();
                sb = new Storyboard();
                animation.Duration = new Duration(TimeSpan.FromSeconds(2));
                animation.From = 1;
                animation.To = 0;
                animation.BeginTime = new TimeSpan(0, 0, 4);

                Storyboard.SetTarget(animation, sp);
                Storyboard.SetTargetProperty(animation, new PropertyPath(Border.OpacityProperty));
                sb.Children.Add(animation);

                sb.RepeatBehavior = new RepeatBehavior(1);
                // The storyboard is the key because it is the sender that sb_Completed receives.
                storyboardTargets.Add(sb, sp);
                sb.Begin();
                sb.Completed += new EventHandler(sb_Completed);
                // Save writes the new achievements, and with them any update check time set
                // earlier in MainPage_Loaded.
                calendarPersistance.Save();
            }
        }

        void sb_Completed(object sender, EventArgs e)
        {
            // Removes the faded panel from the page and then drops its map entry, so the map only
            // holds running fades.
            LayoutRoot.Children.Remove(storyboardTargets[sender]);
            storyboardTargets.Remove(sender);
        }
        
        #region tips_calendar_buttons
        private void meditationTips_Click(object sender, RoutedEventArgs e)
        {
            meditationTipsPopup.Show();
        }
        private void meditationCalendarHomePage_Click(object sender, RoutedEventArgs e)
        {
            AlchemyHyperlinkButton link = new AlchemyHyperlinkButton();
            // The link target is the localized tips page from GetTipsUrl, opened through the
            // helper button below.
            link.NavigateUri = new Uri(GetTipsUrl(), UriKind.RelativeOrAbsolute);
            link.NavigateToLink();
        }
        #endregion

        /* Exposes OnClick so that a HyperlinkButton can navigate from code. */
        class AlchemyHyperlinkButton : HyperlinkButton
        {
            /// <summary>
            /// OnClick is protected on HyperlinkButton, so this subclass exposes it to trigger
            /// navigation to NavigateUri without a user click.
            /// </summary>
            public void NavigateToLink() 
            {
                this.OnClick();
            }
        
        }


        /// <summary>
        /// Adds a language suffix and .html to a fixed base address. en_US and any unmatched
        /// culture, Korean included, get plain .html, and the two Chinese neutral cultures get
        /// _zh_Hans.html or _zh_Hant.html.
        /// </summary>
        private string GetTipsUrl()
        {
            var cultureInfo = ResourceHelper.GetNeutralCulture(System.Threading.Thread.CurrentThread.CurrentCulture);
            string url = "http://www.meditation-tips.example/tips";
            if (System.Threading.Thread.CurrentThread.CurrentCulture.Name == Localization.SupportedLanguages.en_US)
            {
                url += ".html";
            }
            else if (cultureInfo.Name == Localization.SupportedLanguages.zh_Hans)
            {
                url += "_zh_Hans.html";
            }
            else if (cultureInfo.Name == Localization.SupportedLanguages.zh_Hant)
            {
                url += "_zh_Hant.html";
            }
            else
            {
                url += ".html";
            }
            return url;
        }

        private void settingsButton_Click(object sender, RoutedEventArgs e)
        {
            // The settings button opens the language chooser; it holds no other settings.
            LanguageChooser lc = new LanguageChooser();
            lc.Show();
        }

        private void achievementssButton_Click(object sender, RoutedEventArgs e)
        {
            AchievementList achievementList;
            achievementList = new AchievementList();
            achievementList.Show();
        }

        /// <summary>
        /// First step of the manual update check: a confirmation box whose OK and cancel tooltips
        /// are relabelled Yes and No, with the answer handled in checkForUpdatesMessageBox_Closed.
        /// </summary>
        private void BeginCheckForUpdates()
        {
            CustomMessageBox cMsgBox = new CustomMessageBox();
            cMsgBox.MessageBoxTitle = AppStrings.CheckForUpdatesTitle;
            cMsgBox.Message = AppStrings.CheckForUpdatesMessage;
            cMsgBox.messageTextBlock.FontSize = 16;
            cMsgBox.okToolTip.Content = AppStrings.Yes;
            cMsgBox.cancelToolTip.Content = AppStrings.No;
            cMsgBox.Closed += new EventHandler(checkForUpdatesMessageBox_Closed);
            cMsgBox.Show();
        }

        private void logoButton_Click(object sender, RoutedEventArgs e)
        {

            BeginCheckForUpdates();
        }
        /// <summary>
        /// Continues only when the confirmation closed with a true result. The cast assumes
        /// CustomMessageBox raises Closed with CustomMessageBoxClosedEventArgs.
        /// </summary>
        void checkForUpdatesMessageBox_Closed(object sender, EventArgs e)
        {
            if (((CustomMessageBoxClosedEventArgs)e).DialogResult == true && ((CustomMessageBoxClosedEventArgs)e).DialogResult != null)
            {
                CustomMessageBox cMsgBox;
                // The flag is set before the waiting box appears, so the window is guarded against
                // closing from this point on.
                checkingforUpdates = true;
                cMsgBox = new CustomMessageBox();
                // The waiting box has no close, OK or cancel button, so only the completion
                // handler can dismiss it.
                cMsgBox.HasCloseButton = false;
                cMsgBox.MessageBoxTitle = AppStrings.CheckingForUpdates;
                cMsgBox.Message = AppStrings.CheckingForUpdates;
                cMsgBox.messageTextBlock.FontSize = 16;
                cMsgBox.OKButton.Visibility = System.Windows.Visibility.Collapsed;
                cMsgBox.CancelButton.Visibility = System.Windows.Visibility.Collapsed;
                // The check starts from the waiting box's Loaded event, so the box is on screen
                // before any result can arrive.
                cMsgBox.Loaded += new RoutedEventHandler(checkingForUpdates_Loaded);
               
  
                // Kept in a field so the result box's Closed handler can close this box later.
                checkingForUpdatesMessageBox = cMsgBox;
                cMsgBox.Show();
            }
        }

        private void checkingForUpdates_Loaded(object sender, RoutedEventArgs e)
        {
            // Remove-then-add keeps a single subscription, since this handler does not unsubscribe
            // itself after running.
            BrainYogaJournalApplication.Current.CheckAndDownloadUpdateCompleted -= new CheckAndDownloadUpdateCompletedEventHandler(BrainYogaJournalApplication_CheckAndDownloadUpdateCompleted);
            BrainYogaJournalApplication.Current.CheckAndDownloadUpdateCompleted += new CheckAndDownloadUpdateCompletedEventHandler(BrainYogaJournalApplication_CheckAndDownloadUpdateCompleted);
            BrainYogaJournalApplication.Current.CheckAndDownloadUpdateAsync(); 
        }

        

        /// <summary>
        /// Completion of the manual check: builds a 425-wide result box saying whether an update
        /// was installed, and closing it ends the whole manual check.
        /// </summary>
        void BrainYogaJournalApplication_CheckAndDownloadUpdateCompleted(object sender, CheckAndDownloadUpdateCompletedEventArgs e)
        {
            CustomMessageBox cMsgBox = new CustomMessageBox();
            cMsgBox.Width = 425;
            cMsgBox.CancelButton.Visibility = System.Windows.Visibility.Collapsed;
            if(e.UpdateAvailable){

                cMsgBox.MessageBoxTitle = AppStrings.UpdateInstalledTitle;
                cMsgBox.Message = AppStrings.UpdateInstalled;
                cMsgBox.Show();
            } else{
                    cMsgBox.MessageBoxTitle = AppStrings.NoUpdatesAvailableTitle;
                    cMsgBox.Message = AppStrings.NoUpdateAvailable;
            }
            cMsgBox.messageTextBlock.FontSize = 16;
            // Closing the result box clears checkingforUpdates and closes and releases the waiting
            // box, in that order.
            cMsgBox.Closed += new EventHandler((object s, EventArgs ev) =>
            {
                checkingforUpdates = false;
                if (checkingForUpdatesMessageBox != null) {
                    checkingForUpdatesMessageBox.Close();
                    checkingForUpdatesMessageBox = null;
                    GC.Collect();
                }
            });
            cMsgBox.Show();
        }

        /// <summary>
        /// Holds the waiting box only while a manual check is in progress; it is null before and
        /// after.
        /// </summary>
        private CustomMessageBox checkingForUpdatesMessageBox;

    }
}
