/*
 * Templated control for one calendar cell: it stores a date and, once its template is applied,
 * exposes the children of the template's content grid so callers can add elements to the cell.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Alchemy.Windows.Controls
{
    public class CalendarItem : Control
    {
        private Grid contentGrid;

        #region static variables

        /// <summary>
        /// The default is the time of static initialisation, shared by every instance that never
        /// sets Date.
        /// </summary>
        public static readonly DependencyProperty DateProperty = DependencyProperty.Register("Date", typeof(DateTime), typeof(CalendarItem),
            new PropertyMetadata(DateTime.Now));

        #endregion

        #region Constructor

        public CalendarItem()
        {
            this.DefaultStyleKey = typeof(CalendarItem);
        }

        #endregion

        #region properties

        public DateTime Date
        {
            get { return (DateTime)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }

        /// <summary>
        /// Only usable after OnApplyTemplate has run; before that contentGrid is null and reading
        /// this throws. A template without the named part also leaves contentGrid null.
        /// </summary>
        public UIElementCollection ContentGridChildren
        {
            get
            {
                return contentGrid.Children;
            }
        }

        #endregion

        #region methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            contentGrid = (Grid)GetTemplateChild("PART_CalendarItemContent");
        }

        #endregion
    }
}
