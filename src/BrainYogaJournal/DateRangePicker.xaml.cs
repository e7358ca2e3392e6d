/*
 * A dialog for choosing the start and end dates of a report. The user either picks the two dates
 * by hand or ticks one of four presets, which fill both pickers with a range ending today.
 * DialogResult starts as false, and only the generate-report button sets it to true, so callers
 * should check it before reading SelectedDate1 and SelectedDate2. Either date can be null if the
 * user picked nothing. Opening or focusing a picker unticks every preset, so a hand-edited range
 * never shows a preset as still selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using BrainYogaJournal.Localization;
using BrainYogaJournal.Helpers;

namespace BrainYogaJournal
{
    public partial class DateRangePicker : ChildWindow
    {
        /// <summary>
        /// The start date as shown in the first picker; it is null until the user picks a date or a
        /// preset fills it.
        /// </summary>
        public DateTime? SelectedDate1
        {
            get { return date1.SelectedDate; }
        }

        public DateTime? SelectedDate2
        {
            get { return Date2.SelectedDate; }
        }

        public DateRangePicker()
        {
            InitializeComponent();

            this.Title = AppStrings.ReportDates;
            // The dialog counts as cancelled unless GenerateReport is clicked, so closing it any
            // other way asks for no report.
            this.DialogResult = false;

            InitializeButtonAnimationEvents();

            MouseRightButtonDown += (sender, args) => args.Handled = true;
        }

        private void InitializeButtonAnimationEvents()
        {
            // Hover effects come from a shared helper that is wired up in code rather than in the
            // markup.
            GenerateReport.MouseEnter += new MouseEventHandler(ToolButtonAnimationHelper.ToolbarButton_MouseEnter);
            GenerateReport.MouseLeave += new MouseEventHandler(ToolButtonAnimationHelper.ToolbarButton_MouseLeave);
        }

        private void GenerateReport_Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// One handler serves all four presets. It works out which preset fired by comparing the
        /// sender, sets both dates and unticks the other three presets.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (sender == rbOneWeek)
            {
                // Dates are counted back from midnight today. For example, one week sets the start
                // to seven days before today and the end to today, both at midnight.
                date1.SelectedDate = (DateTime.Now.Date - new TimeSpan(7, 0, 0, 0)).Date;
                Date2.SelectedDate = DateTime.Now.Date;

                rbOneMonth.IsChecked = false;
                rbTwoMonth.IsChecked = false;
                rbTwoWeek.IsChecked = false;
            }
            else if (sender == rbTwoWeek)
            {
                date1.SelectedDate = (DateTime.Now.Date - new TimeSpan(14, 0, 0, 0)).Date;
                Date2.SelectedDate = DateTime.Now.Date;
            
                rbOneMonth.IsChecked = false;
                rbTwoMonth.IsChecked = false;
                rbOneWeek.IsChecked = false;
            }
            else if (sender == rbOneMonth)
            {
                // A "month" here is a fixed 30 days, and two months is 60 days, whatever the
                // calendar month lengths.
                date1.SelectedDate = (DateTime.Now.Date - new TimeSpan(30, 0, 0, 0)).Date;
                Date2.SelectedDate = DateTime.Now.Date;

                rbTwoMonth.IsChecked = false;
                rbTwoWeek.IsChecked = false;
                rbOneWeek.IsChecked = false;
            }
            else if (sender == rbTwoMonth)
            {
                date1.SelectedDate = (DateTime.Now.Date - new TimeSpan(60, 0, 0, 0)).Date;
                Date2.SelectedDate = DateTime.Now.Date;

                rbOneMonth.IsChecked = false;
                rbTwoWeek.IsChecked = false;
                rbOneWeek.IsChecked = false;
            }
        }

        private void Date_CalendarOpened(object sender, RoutedEventArgs e)
        {
            // Unticks the presets as soon as the user starts choosing a date by hand.
            ClearRadioButtons();
        }

        private void Date_GotFocus(object sender, RoutedEventArgs e)
        {
            ClearRadioButtons();
        }

        /// <summary>
        /// Unticks every preset but leaves the two dates as they were, so a preset's range stays
        /// until the user changes it.
        /// </summary>
        private void ClearRadioButtons()
        {
            rbOneMonth.IsChecked = false;
            rbTwoMonth.IsChecked = false;
            rbTwoWeek.IsChecked = false;
            rbOneWeek.IsChecked = false;
        }
    }
}
