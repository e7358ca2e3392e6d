/*
 * Lets the current user pick a language and a colour theme, building one list row per supported
 * language (shown by native culture name) and per theme (previewed in that theme's own brushes).
 * Rows are preselected from the user's stored settings, falling back to the first row. OK saves
 * the theme file name and culture code through the shared Persistence object and reinitializes the
 * application with the theme, while Cancel saves nothing. OK maps each list's SelectedIndex back
 * to a dictionary entry, so row order must match dictionary enumeration order.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PersistenceLayer;
using System.Collections.Generic;
using System.Linq;
using BrainYogaJournal.Localization;
using System;
using Alchemy.Helpers;
using System.Windows.Media;

namespace BrainYogaJournal
{
    public partial class LanguageChooser : ChildWindow
    {
        /// <summary>
        /// Field initializers run before the constructor, so the "Persistance" application resource
        /// must already hold a Persistence instance when this window is created.
        /// </summary>
        Persistence persistance = (Persistence)Application.Current.Resources["Persistance"];
        /// <summary>
        /// Each Value is a culture name, and list rows are added in this dictionary's enumeration
        /// order.
        /// </summary>
        Dictionary<string, string> supportedLanguageList;
        /// <summary>
        /// Each Key is a theme file name without ".xaml" and each Value is the text shown for it.
        /// </summary>
        Dictionary<string, string> supportedThemes;
        public LanguageChooser()
        {
            InitializeComponent();
            this.MouseRightButtonDown += (sender, args) => { args.Handled = true; };
            InitializeAnimations();
            string currentUserLanguage = persistance.GetUserLanguage(persistance.CurrentUser);
            string currentUserTheme = persistance.GetUserTheme(persistance.CurrentUser);
            // Any "=" in the assembly version text is replaced by a space before it is appended to
            // the title.
            this.Title = AppStrings.LanguageChooser + AssemblyHelper.GetAssemblyVersion(System.Reflection.Assembly.GetExecutingAssembly()).Replace("=", " ");
            supportedLanguageList = ResourceHelper.GetRecourceStrings(new SupportedLanguages());
            supportedThemes = ResourceHelper.GetRecourceStrings(new SupportedThemes());
            foreach (KeyValuePair<string, string> languageItem in supportedLanguageList)
            {

                StackPanel stackPanel = new StackPanel();
                stackPanel.Height = 25;
                stackPanel.Orientation = Orientation.Horizontal;
                TextBlock textBlock = new TextBlock();
                textBlock.VerticalAlignment = VerticalAlignment.Center;
                textBlock.HorizontalAlignment = HorizontalAlignment.Left;
                textBlock.Margin = new Thickness(5,0,0,0);

                // The CultureInfo constructor throws if the Value is not a recognized culture
                // name.
                textBlock.Text = new System.Globalization.CultureInfo(languageItem.Value).NativeName;
                stackPanel.Children.Add(textBlock);
                languagesList.Items.Add(stackPanel);
                // A null or empty stored language selects nothing here and leaves the fallback
                // below to pick the first row.
                if (currentUserLanguage != null && currentUserLanguage != "")
                {
                    if (languageItem.Value==currentUserLanguage)
                    {
                        languagesList.SelectedItem = stackPanel;
                    }
                }
            }
            foreach (KeyValuePair<string, string> theme in supportedThemes)
            {

                ResourceDictionary resources = new ResourceDictionary();
                // Each theme is loaded from /Themes/{Key}.xaml so its row can be drawn with that
                // theme's colours.
                resources.Source = new Uri("/BrainYogaJournal;component/Themes/" + theme.Key+".xaml", UriKind.Relative);
                
                Grid gridItem = new Grid();
                gridItem.VerticalAlignment = VerticalAlignment.Stretch;
                // The theme must define this key as a SolidColorBrush, or the cast fails.
                gridItem.Background = (SolidColorBrush)resources["WindowBackgroundColorBrush"];
                gridItem.Height = 25;
                gridItem.Width = 200;
                TextBlock textBlock = new TextBlock();
                textBlock.VerticalAlignment = VerticalAlignment.Center;
                textBlock.HorizontalAlignment = HorizontalAlignment.Left;
                textBlock.Margin = new Thickness(5, 0, 0, 0);

                textBlock.Text = theme.Value;
                textBlock.Foreground = (SolidColorBrush)resources["DefaultForegroundColorBrush"];
                gridItem.Children.Add(textBlock);
                this.themeList.Items.Add(gridItem);
                if (currentUserTheme != null && currentUserTheme != "")
                {
                    // Stored themes carry the ".xaml" suffix and keys do not, so key "Dark"
                    // matches stored "Dark.xaml".
                    if (theme.Key+".xaml" == currentUserTheme)
                    {
                        this.themeList.SelectedItem = gridItem;
                    }
                }
            } 
            // Ensures a valid SelectedIndex for OK whenever the list has rows.
            if (themeList.SelectedItem == null&&themeList.Items.Count>0)
            {
                themeList.SelectedIndex = 0;
            }
            if (languagesList.SelectedItem == null && languagesList.Items.Count > 0)
            {
                languagesList.SelectedIndex = 0;
            }
        }
        private void InitializeAnimations()
        {
            this.OKButton.MouseEnter += new MouseEventHandler(BrainYogaJournal.Helpers.ToolButtonAnimationHelper.ToolbarButton_MouseEnter);
            this.OKButton.MouseLeave += new MouseEventHandler(BrainYogaJournal.Helpers.ToolButtonAnimationHelper.ToolbarButton_MouseLeave);
            this.CancelButton.MouseEnter += new MouseEventHandler(BrainYogaJournal.Helpers.ToolButtonAnimationHelper.ToolbarButton_MouseEnter);
            this.CancelButton.MouseLeave += new MouseEventHandler(BrainYogaJournal.Helpers.ToolButtonAnimationHelper.ToolbarButton_MouseLeave);
        }
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // ToList() is indexed by SelectedIndex, which relies on the enumeration order matching
            // the order the rows were added, and an index of -1 on an empty list would throw.
            persistance.ChangeUserThemeAndLanguage(persistance.CurrentUser, 
                this.supportedThemes.ToList()[this.themeList.SelectedIndex].Key+".xaml", 
                this.supportedLanguageList.ToList()[this.languagesList.SelectedIndex].Value);
            // The application is rebuilt immediately with the chosen theme file and the fixed icon
            // resource file.
            BrainYogaJournalApplication.GetCurrentApplication().InitializeApplication(this.supportedThemes.ToList()[this.themeList.SelectedIndex].Key + ".xaml", "ApplicationIcons.xaml");
            // Setting DialogResult on a ChildWindow closes it.
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes the window without saving anything or touching the current theme.
            this.DialogResult = false;
        }
    }
}
