/*
 * Mouse and focus handlers that cross-fade two images on GlassButton toolbar buttons. The button's
 * Content must be a Grid whose Children hold the normal image at index 0 and the hover image at
 * index 1. Each handler starts two opposite half-second fades through AnimationHelper.
 */
using Alchemy.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BrainYogaJournal.Helpers
{
    public static class ToolButtonAnimationHelper
    {
        /// <summary>
        /// When the pointer enters, the normal image fades out as the hover image fades in. If the
        /// sender is not a GlassButton or its content is not a Grid, the as casts yield null and
        /// the indexing throws NullReferenceException.
        /// </summary>
        public static void ToolbarButton_MouseEnter(object sender, MouseEventArgs e)
        {
            GlassButton appButton = sender as GlassButton;
            Image blurImage = (appButton.Content as Grid).Children[1] as Image;
            Image normalImage = (appButton.Content as Grid).Children[0] as Image;
            AnimationHelper.InitializeFadeAnimation(normalImage, true);
            AnimationHelper.InitializeFadeAnimation(blurImage, false);
        }

        /// <summary>
        /// The hover image fades out and the normal image fades in. This reverses MouseEnter.
        /// </summary>
        public static void ToolbarButton_MouseLeave(object sender, MouseEventArgs e)
        {
            GlassButton appButton = sender as GlassButton;
            Image normalImage = (appButton.Content as Grid).Children[0] as Image;
            Image blurImage = (appButton.Content as Grid).Children[1] as Image;
            AnimationHelper.InitializeFadeAnimation(blurImage, true);
            AnimationHelper.InitializeFadeAnimation(normalImage, false);
        }

        /// <summary>
        /// Losing focus applies the same fades as MouseLeave, so the button shows its normal image
        /// again.
        /// </summary>
        public static void ToolbarButton_LostFocus(object sender, RoutedEventArgs e)
        {
            GlassButton appButton = sender as GlassButton;
            Image normalImage = (appButton.Content as Grid).Children[0] as Image;
            Image blurImage = (appButton.Content as Grid).Children[1] as Image;
            AnimationHelper.InitializeFadeAnimation(blurImage, true);
            AnimationHelper.InitializeFadeAnimation(normalImage, false);
        }
    }

}
