/*
 * Builds a read-only dialog listing every achievement held in the shared Persistence resource. The
 * constructor walks the ThinkGear achievement dictionary and then the journal achievement
 * dictionary. For each entry it creates one AchievementPopup, gives it the matching description as
 * a tooltip and appends it to the stack panel, so ThinkGear entries always come before journal
 * entries. The OK button only sets DialogResult to true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using PersistenceLayer;
using Alchemy.Hardware.Neurosky.ThinkGear;
using BrainYogaJournal.Localization;

namespace BrainYogaJournal
{
    public partial class AchievementList : ChildWindow
    {
        /// <summary>
        /// Read from the application resources when the window is constructed, so the "Persistance"
        /// key must already be registered; the cast fails if the resource has another type.
        /// </summary>
        private Persistence calendarPersistance = (Persistence)Application.Current.Resources["Persistance"];
        public AchievementList()
        {
            InitializeComponent();

            this.Title = AppStrings.CongniScoreAchivementList;
            
            // Alpha 1 of 255 is all but invisible, yet unlike having no brush it keeps the empty
            // parts of the scroll viewer hit-testable for mouse input.
            this.sv.Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));

            foreach (var item in calendarPersistance.AchievementDictionary)
            {
                AchievementPopup ap = new AchievementPopup(item.Key, true);
                ap.LayoutRoot.Width = 450;
                string tooltipText = ThinkGearAchievements.GetAchievementDescription(item.Key);
                ToolTipService.SetToolTip(ap, tooltipText);
                ap.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                ap.Margin = new Thickness(5);

                // Entries whose flag is false are dimmed to 40% opacity; entries whose flag is
                // true keep full opacity.
                if (!item.Value)
                {
                    ap.Opacity = 0.4;
                }

                AchievementStackPanel.Children.Add(ap);

                // Marks right-button presses on the window as handled so they stop routing
                // further.
                this.MouseRightButtonDown += (sender, args) =>
                {
                    args.Handled = true;
                };

            }

            // Same layout as the loop above, but the tooltip descriptions come from
            // JournalAchievements.
            foreach (var item in calendarPersistance.JournalAchievementDictionary)
            {
                AchievementPopup ap = new AchievementPopup(item.Key, true);
                ap.LayoutRoot.Width = 450;
                string tooltipText = JournalAchievements.GetAchievementDescription(item.Key);
                ToolTipService.SetToolTip(ap, tooltipText);
                ap.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                ap.Margin = new Thickness(5);

                if (!item.Value)
                {
                    ap.Opacity = 0.4;
                }

                AchievementStackPanel.Children.Add(ap);


            }



        }

        // Executes when the user clicks OK.
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {

            this.DialogResult = true;
        }
    }
}
