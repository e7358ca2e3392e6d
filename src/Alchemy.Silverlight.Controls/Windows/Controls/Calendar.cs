/*
 * Shows a month as a grid of clickable day cells and builds that grid in code once its template
 * supplies a content Grid. OnApplyTemplate fetches "PART_CalendarContent", and InitializeCalendar
 * then fills row 0 with seven day-name headers and rows 1 to 6 with 42 CalendarItem cells,
 * starting on the Sunday on or before the first of CurrentMonth. Setting CurrentMonth through its
 * property or one of the four navigation commands rebuilds the whole grid. Clicking a cell sets
 * SelectedCalendarItem and SelectedDate. The days dictionary maps each shown date to its cell for
 * GetCalendarItem, and FirstCalendarDay and LastCalendarDay record the visible range.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Input;
using Alchemy.Helpers;

namespace Alchemy.Windows.Controls
{
    public class Calendar : Control, INotifyPropertyChanged
    {
        /// <summary>
        /// Maps each visible date, at midnight, to its cell. It is replaced by a new dictionary on
        /// every rebuild and stays null until a template has been applied.
        /// </summary>
        private Dictionary<DateTime, CalendarItem> days;
        /// <summary>
        /// The template's layout grid. It is null until OnApplyTemplate runs, and
        /// InitializeCalendar does nothing while it is null.
        /// </summary>
        private Grid calendarContent;

        public Calendar()
        {
            this.DefaultStyleKey = typeof(Calendar);
        }

        #region Dependency Properties

        /// <summary>
        /// The default is computed once, when the static field is initialized, so it stays the UTC
        /// month the type was first used in.
        /// </summary>
        public static readonly DependencyProperty CurrentMonthProperty =
            DependencyProperty.Register("CurrentMonth",
            typeof(DateTime),
            typeof(Calendar), new PropertyMetadata(new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1)));

        /// <summary>
        /// Like CurrentMonth's default, this UTC date is fixed when the type is initialized.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty =
            DependencyProperty.Register("SelectedDate",
            typeof(DateTime),
            typeof(Calendar),
            new PropertyMetadata(DateTime.UtcNow.Date));

        public static readonly DependencyProperty SelectedCalendarItemProperty =
            DependencyProperty.Register("SelectedCalendarItem", typeof(CalendarItem), typeof(Calendar), new PropertyMetadata(null));

        public static readonly DependencyProperty ButtonBackgroundColorProperty =
            DependencyProperty.Register("ButtonBackgroundColor",
            typeof(SolidColorBrush),
            typeof(Calendar),
            new PropertyMetadata(new SolidColorBrush(Colors.LightGray)));

        public static readonly DependencyProperty ButtonMouseOverColorProperty =
            DependencyProperty.Register("ButtonMouseOverColor",
            typeof(Color),
            typeof(Calendar),
            new PropertyMetadata(Colors.LightGray));

        public static readonly DependencyProperty ButtonMouseOverStrokeProperty =
            DependencyProperty.Register("ButtonMouseOverStroke",
            typeof(Color),
            typeof(Calendar),
            new PropertyMetadata(Colors.DarkGray));

        /// <summary>
        /// Written by InitializeDays and left at DateTime.MinValue until the first build.
        /// </summary>
        public static readonly DependencyProperty FirstCalendarDayProperty =
            DependencyProperty.Register("FirstCalendarDay",
            typeof(DateTime),
            typeof(Calendar),
            new PropertyMetadata(DateTime.MinValue));

        public static readonly DependencyProperty LastCalendarDayProperty =
            DependencyProperty.Register("LastCalendarDay",
            typeof(DateTime),
            typeof(Calendar),
            new PropertyMetadata(DateTime.MinValue));

        #endregion

        #region Properties

        public DateTime CurrentMonth
        {
            get
            {
                return (DateTime)GetValue(CurrentMonthProperty);
            }
            // SetValue, then the rebuild, then the notification. No change callback is registered
            // in the metadata, so a binding or style that sets the value directly skips the
            // rebuild.
            set
            {
                SetValue(CurrentMonthProperty, value);
                InitializeCalendar();
                NotifyPropertyChanged("CurrentMonth");
            }
        }

        public DateTime SelectedDate
        {
            get
            {
                return (DateTime)GetValue(SelectedDateProperty);
            }
            set
            {
                SetValue(SelectedDateProperty, value);
                NotifyPropertyChanged("SelectedDate");
            }
        }


        public CalendarItem SelectedCalendarItem
        {
            get
            {
                return (CalendarItem)GetValue(SelectedCalendarItemProperty);
            }
            set
            {
                SetValue(SelectedCalendarItemProperty, value);
                NotifyPropertyChanged("SelectedCalendarItem");
            }
        }

        public SolidColorBrush ButtonBackgroundColor
        {
            get
            {
                return (SolidColorBrush)GetValue(ButtonBackgroundColorProperty);
            }
            set
            {
                SetValue(ButtonBackgroundColorProperty, value);
            }
        }

        public Color ButtonMouseOverColor
        {
            get
            {
                return (Color)GetValue(ButtonMouseOverColorProperty);
            }
            set
            {
                SetValue(ButtonMouseOverColorProperty, value);
            }
        }

        public Color ButtonMouseOverStroke
        {
            get
            {
                return (Color)GetValue(ButtonMouseOverStrokeProperty);
            }
            set
            {
                SetValue(ButtonMouseOverStrokeProperty, value);
            }
        }

        /// <summary>
        /// Each read returns a new RelayCommand. Any exception, such as AddMonths stepping past the
        /// DateTime range, is swallowed, and the month is left as it was if the step itself fails.
        /// </summary>
        public ICommand PreviousMonth
        {
            get
            {
                return new RelayCommand(param =>
                {
                    try
                    {
                        this.CurrentMonth = this.CurrentMonth.AddMonths(-1);
                    }
                    catch { }
                });
            }
        }


        public ICommand NextMonth
        {
            get
            {
                return new RelayCommand(param =>
                {
                    try
                    {
                        this.CurrentMonth = this.CurrentMonth.AddMonths(1);
                    }
                    catch { }
                });
            }
        }

        /// <summary>
        /// Moves the month a whole year. It swallows exceptions in the same way as the month
        /// commands.
        /// </summary>
        public ICommand PreviousYear
        {
            get
            {
                return new RelayCommand(param =>
                {
                    try
                    {
                        this.CurrentMonth = this.CurrentMonth.AddYears(-1);
                    }
                    catch { }
                });
            }
        }

        public ICommand NextYear
        {
            get
            {
                return new RelayCommand(param =>
                {
                    try
                    {
                        this.CurrentMonth = this.CurrentMonth.AddYears(1);
                    }
                    catch { }
                });
            }
        }

        /// <summary>
        /// Returns null when the date is outside the 42 visible days, when it carries a time of day
        /// (keys are midnight dates), or when no grid has been built yet and days is null.
        /// </summary>
        public CalendarItem GetCalendarItem(DateTime dt)
        {
            try
            {
                return days[dt];
            }
            catch { return null; }
        }

        public DateTime FirstCalendarDay
        {
            get { return (DateTime)GetValue(FirstCalendarDayProperty); }
            set { SetValue(FirstCalendarDayProperty, value); }
        }

        public DateTime LastCalendarDay
        {
            get { return (DateTime)GetValue(LastCalendarDayProperty); }
            set { SetValue(LastCalendarDayProperty, value); }
        }


        #endregion

        /// <summary>
        /// Builds a fixed six-week block of cells and registers each cell in days. The caller must
        /// have cleared calendarContent first, or the new cells are stacked over the old ones.
        /// </summary>
        private void InitializeDays()
        {
            days = new Dictionary<DateTime, CalendarItem>();
            DateTime iterator = new DateTime(this.CurrentMonth.Year, this.CurrentMonth.Month, 1);

            // DayOfWeek counts from Sunday as 0. A month that starts on a Wednesday (3) steps back
            // three days to the Sunday before; one that starts on a Sunday stays put.
            iterator = iterator.AddDays(-(double)iterator.DayOfWeek);
            FirstCalendarDay = iterator; // store first day of calendar

            // Rows start at 1 because row 0 holds the headers. Six rows always cover the month:
            // the first day's offset is at most 6, and 6 + 31 = 37, which fits within 42 cells.
            for (int i = 1; i < 7; i++)
            {
                for (int j = 0; j < 7; j++)
                {
                    CalendarItem ci = new CalendarItem();

                    // One-way bindings make every cell follow the calendar's own Foreground and
                    // BorderBrush.
                    Binding foreground = new Binding("Foreground");
                    foreground.Mode = BindingMode.OneWay;
                    foreground.Source = this;
                    ci.SetBinding(Control.ForegroundProperty, foreground);
                    ci.MouseLeftButtonUp += new MouseButtonEventHandler(ci_MouseLeftButtonUp);

                    Binding border = new Binding("BorderBrush");
                    border.Mode = BindingMode.OneWay;
                    border.Source = this;
                    ci.SetBinding(Control.BorderBrushProperty, border);

                    ci.Margin = new Thickness(1);
                    ci.BorderThickness = new Thickness(0.5);
                    ci.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    ci.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                    
                    // Drops any time part so the key matches the midnight dates used by
                    // GetCalendarItem and SelectedDate.
                    ci.Date = new DateTime(iterator.Year, iterator.Month, iterator.Day);
                    // Add would throw on a duplicate key, but the 42 consecutive dates within one
                    // build never repeat.
                    days.Add(ci.Date, ci);

                    // Dims leading and trailing days from the neighbouring months.
                    if (ci.Date.Month != this.CurrentMonth.Month) ci.Opacity = 0.40;
                    // Today is judged by the local clock here, unlike the UTC defaults above.
                    if (ci.Date == DateTime.Now.Date)
                    {
                        ci.Background = new SolidColorBrush(Color.FromArgb(90, 0, 0, 0));
                        ci.BorderThickness = new Thickness(1);
                    }
                    iterator = iterator.AddDays(1);
                    Grid.SetRow(ci, i);
                    Grid.SetColumn(ci, j);
                    this.calendarContent.Children.Add(ci);
                }
            }

            // The loop leaves iterator one day past the last cell, so this is FirstCalendarDay
            // plus 41 days.
            LastCalendarDay = iterator.AddDays(-1); // store last day of calendar
        }

        /// <summary>
        /// Stores the clicked cell and then its date, so SelectedDate always equals a key in days.
        /// </summary>
        void ci_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {          
            SelectedCalendarItem = (CalendarItem)sender; 
            SelectedDate = SelectedCalendarItem.Date;
        }

        /// <summary>
        /// Header column j shows the name TimeHelper gives for index j, and sits above cell column
        /// j, whose dates start on Sunday.
        /// </summary>
        private void InitializeDayHeaders(bool isAbbreviated)
        {
            for (int j = 0; j < 7; j++)
            {
                Viewbox vbox = new Viewbox();
                vbox.Margin = new Thickness(3);
                vbox.VerticalAlignment = VerticalAlignment.Center;
                vbox.HorizontalAlignment = HorizontalAlignment.Center;

                TextBlock day = new TextBlock();
                day.VerticalAlignment = VerticalAlignment.Center;
                day.HorizontalAlignment = HorizontalAlignment.Center;
                day.Text = TimeHelper.GetDayName(isAbbreviated, j);
                // Clears any local foreground before binding it to the calendar's, so headers
                // recolour along with the cells.
                day.ClearValue(TextBlock.ForegroundProperty);
                Binding foreground = new Binding("Foreground");
                foreground.Mode = BindingMode.OneWay;
                foreground.Source = this;
                day.SetBinding(TextBlock.ForegroundProperty, foreground);
                
                vbox.Child = day;

                this.calendarContent.Children.Add(vbox);
                Grid.SetColumn(vbox, j);
                Grid.SetRow(vbox, 0);
            }
        }

        /// <summary>
        /// Clearing first drops the previous headers and cells; headers are then placed before the
        /// day rows.
        /// </summary>
        private void InitializeCalendar()
        {
            if (this.calendarContent == null) return;
            this.calendarContent.Children.Clear();
            InitializeDayHeaders(true);
            InitializeDays();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A part that is missing yields null, and the grid is not built. A part that is not a
            // Grid makes this cast throw.
            calendarContent = (Grid)GetTemplateChild("PART_CalendarContent");

            InitializeCalendar();
        }

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised after SetValue in the property wrappers, so listeners read the new value.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
    }
}
