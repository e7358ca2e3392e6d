/*
 * Mouse and focus handlers that cross-fade two stacked images inside CalendarItem controls. Each
 * handler expects the sender's ContentGridChildren to hold the normal image at index 0 and the
 * hover image at index 1. It starts two opposite fades through AnimationHelper at the same moment.
 */
using Alchemy.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BrainYogaJournal.Helpers
{
    public static class CalendarItemAnimationHelper
    {
        /// <summary>
        /// When the pointer enters, the normal image fades out while the hover image fades in. A
        /// sender that is not a CalendarItem becomes null, and the next line throws
        /// NullReferenceException.
        /// </summary>
        public static void CalendarItem_MouseEnter(object sender, MouseEventArgs e)
        {
            CalendarItem calendarItem = sender as CalendarItem;
            Image blurImage = calendarItem.ContentGridChildren[1] as Image;
            Image normalImage = calendarItem.ContentGridChildren[0] as Image;
            AnimationHelper.InitializeFadeAnimation(normalImage, true);
            AnimationHelper.InitializeFadeAnimation(blurImage, false);
        }

        /// <summary>
        /// The hover image fades out and the normal image back in. This undoes MouseEnter.
        /// </summary>
        public static void CalendarItem_MouseLeave(object sender, MouseEventArgs e)
        {
            CalendarItem calendarItem = sender as CalendarItem;
            Image normalImage = calendarItem.ContentGridChildren[0] as Image;
            Image blurImage = calendarItem.ContentGridChildren[1] as Image;
            AnimationHelper.InitializeFadeAnimation(blurImage, true);
            AnimationHelper.InitializeFadeAnimation(normalImage, false);
        }

        /// <summary>
        /// Losing focus runs the same fades as MouseLeave, returning the item to its normal image.
        /// </summary>
        public static void CalendarItem_LostFocus(object sender, RoutedEventArgs e)
        {
            CalendarItem calendarItem = sender as CalendarItem;
            Image normalImage = calendarItem.ContentGridChildren[0] as Image;
            Image blurImage = calendarItem.ContentGridChildren[1] as Image;
            AnimationHelper.InitializeFadeAnimation(blurImage, true);
            AnimationHelper.InitializeFadeAnimation(normalImage, false);
        }
    }

}
