/*
 * Control that holds one date for its template to show; its look comes from the default style
 * found through the CalendarIcon type key.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Alchemy.Windows.Controls
{
    public class CalendarIcon : Control
    {
        #region constructor

        public CalendarIcon()
        {
            this.DefaultStyleKey = typeof(CalendarIcon);
        }

        #endregion

        public DateTime CurrentDate
        {
            get { return (DateTime)GetValue(CurrentDateProperty); }
            set { SetValue(CurrentDateProperty, value); }
        }

        /// <summary>
        /// DateTime.Now is read once, when this metadata is built during static initialisation, so
        /// every instance that never sets CurrentDate shares that same moment rather than its own
        /// creation time.
        /// </summary>
        public static readonly DependencyProperty CurrentDateProperty = DependencyProperty.Register("CurrentDate", typeof(DateTime),
            typeof(CalendarIcon), new PropertyMetadata(DateTime.Now));
    }
}
