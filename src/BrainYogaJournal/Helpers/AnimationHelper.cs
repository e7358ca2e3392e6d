/*
 * Fades an element's opacity in or out over half a second. Each call builds, targets and starts
 * its own storyboard, and the storyboard is not returned to the caller.
 */
using System;
using System.Windows.Media.Animation;
using System.Windows;

namespace BrainYogaJournal.Helpers
{
    public static class AnimationHelper
    {
        public static void InitializeFadeAnimation(DependencyObject target, bool isReverse)
        {
            DoubleAnimation anim = new DoubleAnimation();
            Storyboard story = new Storyboard();
            // When isReverse is true the fade runs from 1.0 to 0.0 (fade out), otherwise from 0.0
            // to 1.0. Because From is fixed, an element caught mid-fade at, say, 0.6 first jumps
            // to the start value.
            if (isReverse)
            {
                anim.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                anim.From = 1.0;
                anim.To = 0.0;
            }
            else
            {
                anim.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                anim.From = 0.0;
                anim.To = 1.0;
            }

            anim.BeginTime = new TimeSpan(0);

            story.Children.Add(anim);

            Storyboard.SetTarget(anim, target);
            Storyboard.SetTargetProperty(anim, new PropertyPath(UIElement.OpacityProperty));
            story.RepeatBehavior = new RepeatBehavior(1);
            story.Begin();
        }
    }
}
