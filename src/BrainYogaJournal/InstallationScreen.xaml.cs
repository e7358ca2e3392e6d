/*
 * Shows an install screen whose button installs the running application out of the browser. The
 * constructor disables the button when the app is already installed and picks a culture-specific
 * splash image for the background. If that image fails to load, an English splash is painted on
 * the layout root instead. Install errors are shown in a custom message box.
 */
namespace BrainYogaJournal
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using Alchemy.Helpers;
    using BrainYogaJournal.Localization;
    using System.Threading;
    using System.Globalization;
    using BrainYogaJournal.Helpers;

    public partial class InstallationScreen : UserControl
    {
        public InstallationScreen()
        {
            InitializeComponent();
            // Once the app is installed, the button is disabled so that installing is offered only
            // while the app is not installed.
            if (Application.Current.InstallState == InstallState.Installed)
            {
                installButton.IsEnabled = false;
            }
            GetSplashScreen();

            buttonText.Text = AppStrings.ClickToInstall;
            // Marking right-clicks as handled keeps the plug-in's default context menu from
            // opening over this screen.
            MouseRightButtonDown += (s, args) => { args.Handled = true; };
        }
        private void installButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from installing is caught and its message is shown, so none
                // escapes the click handler.
                Application.Current.Install();
            }
            catch(Exception ex)
            {
                CustomMessageBox c = new CustomMessageBox();
                c.MessageBoxTitle = "";
                c.CancelButton.Visibility = System.Windows.Visibility.Collapsed;
                c.Message = ex.Message;
                c.Show();
            }
            
        }
        /// <summary>
        /// decides which splash screen to use based on the current culture
        /// </summary>
        private void GetSplashScreen()
        {
            // US English is matched on the full culture name, while the Chinese and Korean images
            // are matched on the neutral culture. For example, any Korean culture such as ko-KR
            // gets the Korean splash.
            CultureInfo c = ResourceHelper.GetNeutralCulture(Thread.CurrentThread.CurrentCulture);
            Uri uri;
            if (Thread.CurrentThread.CurrentCulture.Name == SupportedLanguages.en_US)
            {
                uri = new Uri("/BrainYogaJournal;component/Images/SplashScreen/Splash_en_US.png", UriKind.Relative);
            }
            else if (c.Name == SupportedLanguages.zh_Hans)
            {
                uri = new Uri("/BrainYogaJournal;component/Images/SplashScreen/Splash_zh_Hans.png", UriKind.Relative);
            }
            else if (c.Name == SupportedLanguages.zh_Hant)
            {
                uri = new Uri("/BrainYogaJournal;component/Images/SplashScreen/Splash_zh_Hant.png", UriKind.Relative);
            }
            else if (c.Name == SupportedLanguages.ko)
            {
                uri = new Uri("/BrainYogaJournal;component/Images/SplashScreen/Splash_ko.png", UriKind.Relative);
            }
            else
            {
                // Any other culture falls back to the US English image.
                uri = new Uri("/BrainYogaJournal;component/Images/SplashScreen/Splash_en_US.png", UriKind.Relative);
            }
            // The failure handler is attached before the source is set, so a failed load of this
            // image reaches it.
            this.BackgroundImage.ImageFailed += this.ib_ImageFailed;
            this.BackgroundImage.ImageSource = new System.Windows.Media.Imaging.BitmapImage(uri);
            this.BackgroundImage.Stretch = System.Windows.Media.Stretch.UniformToFill;
        }
        private void ib_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {

            ImageBrush ib = new ImageBrush();

            // The fallback always uses the English image and sets it on LayoutRoot's background
            // rather than on BackgroundImage.
            var uri = new Uri("/BrainYogaJournal;component/Images/SplashScreen/Splash_en_US.png", UriKind.Relative);
            ib.ImageSource = new System.Windows.Media.Imaging.BitmapImage(uri);
            ib.Stretch = System.Windows.Media.Stretch.UniformToFill;
            this.LayoutRoot.Background = ib;
        }

    }
}
