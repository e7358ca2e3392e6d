/*
 * A user control that shows one achievement: its name, an optional description and a task icon.
 * Each constructor first loads the markup, because the text blocks and the icon only exist after
 * that. The two constructors that take an achievement look up the name and description in
 * different catalogues: ThinkGearAchievements for StandardAchievements, and JournalAchievements
 * for MindsetJournalAchievements. The journal constructor also shows the application icon. Callers
 * can swap the icon afterwards with SetIconApplicationTask or SetIconNeuroskyTask.
 */
using System.Windows;
using System.Windows.Controls;
using Alchemy.Hardware.Neurosky.ThinkGear;
using System.Windows.Media.Imaging;
using System;

namespace BrainYogaJournal
{
    public partial class AchievementPopup : UserControl
    {
        /// <summary>
        /// Component-style resource path into this assembly's images; it is resolved with
        /// RelativeOrAbsolute when an icon is set.
        /// </summary>
        private string applicationTaskIconPath = "/BrainYogaJournal;component/Images/WitFitIcons/appWitFitIcon.png";
        private string neuroskyTaskIconPath = "/BrainYogaJournal;component/Images/WitFitIcons/neuroskyWitFitIcon.png";

        public AchievementPopup()
        {
            InitializeComponent();

            // Marks right-button presses as handled so they do not travel on to the host's default
            // right-click handling.
            MouseRightButtonDown += (sender, args) => args.Handled = true;
        }

        public AchievementPopup(StandardAchievements sa, bool showDesc)
        {
            InitializeComponent();

            achievementText.Text = ThinkGearAchievements.GetAchievementName(sa);

            // When showDesc is false, the description block keeps whatever visibility and text the
            // markup gives it.
            if (showDesc)
            {
                achievementDec.Visibility = Visibility.Visible;
                achievementDec.Text = ThinkGearAchievements.GetAchievementDescription(sa);
            }

            MouseRightButtonDown += (sender, args) => args.Handled = true;
        }

        public AchievementPopup(MindsetJournalAchievements achievement, bool showDesc)
        {
            InitializeComponent();

            achievementText.Text = JournalAchievements.GetAchievementName(achievement);

            if (showDesc)
            {
                achievementDec.Visibility = Visibility.Visible;
                achievementDec.Text = JournalAchievements.GetAchievementDescription(achievement);
            }
            // Journal achievements get the application icon by default; a caller can still switch
            // to the Neurosky icon afterwards.
            SetIconApplicationTask();
        }

        public void SetIconApplicationTask()
        {
            // Builds a new BitmapImage on every call, so calling it repeatedly just reloads the
            // same resource.
            Icon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(applicationTaskIconPath, UriKind.RelativeOrAbsolute));
        }

        public void SetIconNeuroskyTask()
        {
            Icon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(neuroskyTaskIconPath, UriKind.RelativeOrAbsolute));
        }
    }
}
