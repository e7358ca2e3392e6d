/*
 * Shows meditation tips read from the MeditationTips resource strings, starting at a random one
 * when the window loads and stepping backward or forward with wraparound. GetTips and GetRandomTip
 * are static, so a tip can be fetched without opening the window, and both draw on the one Random
 * field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Alchemy.Helpers;
using BrainYogaJournal.Helpers;
using BrainYogaJournal.Localization;

namespace BrainYogaJournal
{
    public partial class MeditationTipsWindow : ChildWindow
    {
        int currentTip;

        public static string GetRandomTip()
        {
            var tipList = GetTips();
            // The upper bound of Next is exclusive, so the index runs from 0 to Count - 1. An
            // empty tip list makes the indexing throw.
            return tipList[r.Next(0, tipList.Count)].Value;
        }

        public static List<KeyValuePair<string, string>> GetTips()
        {
            return ResourceHelper.GetRecourceStrings(new MeditationTips()).ToList();
        }

        /// <summary>
        /// Each window loads its own copy of the tips once, and currentTip indexes into it.
        /// </summary>
        private List<KeyValuePair<string, string>> appTips = GetTips();

        public MeditationTipsWindow()
        {
            InitializeComponent();

            InitializeButtonAnimationEvents();

            TipTextBlock.FontSize = 16;
            this.Loaded += new RoutedEventHandler(MeditationTips_Loaded);

            MouseRightButtonDown += ((sender, args) => { args.Handled = true; });
        }

        void MeditationTips_Loaded(object sender, RoutedEventArgs e)
        {
            currentTip = r.Next(0, appTips.Count);
            TipTextBlock.Text = appTips[currentTip].Value;
        }

        private void previousTip_Click(object sender, RoutedEventArgs e)
        {
            currentTip--;
            // Wraps from the first tip to the last; with 5 tips, index 0 becomes 4.
            if (currentTip < 0)
                currentTip = appTips.Count - 1;
            TipTextBlock.Text = appTips[currentTip].Value;
        }

        private void nextTip_Click(object sender, RoutedEventArgs e)
        {
            currentTip++;
            // Wraps from the last tip to the first; with 5 tips, index 4 becomes 0.
            if (currentTip > appTips.Count - 1)
                currentTip = 0;
            TipTextBlock.Text = appTips[currentTip].Value;
        }

        private void InitializeButtonAnimationEvents()
        {
            previousTip.MouseEnter += ToolButtonAnimationHelper.ToolbarButton_MouseEnter;
            previousTip.MouseLeave += ToolButtonAnimationHelper.ToolbarButton_MouseLeave;
            nextTip.MouseEnter += ToolButtonAnimationHelper.ToolbarButton_MouseEnter;
            nextTip.MouseLeave += ToolButtonAnimationHelper.ToolbarButton_MouseLeave;
        }

        /// <summary>
        /// One generator shared by every window and by GetRandomTip, rather than a new one per
        /// call.
        /// </summary>
        private static Random r = new Random();
    }
}
