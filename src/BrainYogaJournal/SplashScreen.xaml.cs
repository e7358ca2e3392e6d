/*
 * Runs the startup sequence: a localized splash fades in, a second splash fades out, stored data
 * is loaded, and a user is picked. The main page is then put in place, and this control fades away
 * and removes itself. Each step is chained through storyboard Completed events or BackgroundWorker
 * completions, so the order is fixed: persistence is initialized before the current user is
 * checked, and the user is selected before profile settings load and MainPage is created. Results
 * of background work go back through the Dispatcher before any UI is touched.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using PersistenceLayer;
using System.Threading;
using System.ComponentModel;
using BrainYogaJournal.Localization;
using Alchemy.Helpers;
using BrainYogaJournal.Helpers;


namespace BrainYogaJournal
{
    public partial class SplashScreen : UserControl
    {
        public SplashScreen()
        {
            InitializeComponent();
            // A Z-index of 1000 keeps the splash above sibling controls on the same canvas.
            Canvas.SetZIndex(this, 1000);

            // LoadingGrid starts invisible, so the fade-in started from the Loaded handler begins
            // from nothing.
            LoadingGrid.Opacity = 0;

            GetSplashScreen();

            this.Loaded += this.SplashScreen_Loaded;
            this.MouseRightButtonDown += new MouseButtonEventHandler(SplashScreen_MouseRightButtonDown);
        }

        void SplashScreen_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Builds the background brush for LoadingGrid from a splash image chosen by the thread's
        /// culture.
        /// </summary>
        private void GetSplashScreen()
        {
            System.Windows.Media.Imaging.BitmapImage image;
            ImageBrush imageBrush = new ImageBrush();

            // US English is matched on the thread culture's full name, while the Chinese and
            // Korean images are matched on the culture returned by
            // ResourceHelper.GetNeutralCulture. Every other culture falls back to the English
            // image.
            var currentCulture = ResourceHelper.GetNeutralCulture(Thread.CurrentThread.CurrentCulture);

            if (Thread.CurrentThread.CurrentCulture.Name == SupportedLanguages.en_US)
            {
                image = new System.Windows.Media.Imaging.BitmapImage(new Uri("/BrainYogaJournal;component/Images/SplashScreen/Splash_en_US.png", UriKind.Relative));
            }
            else if (currentCulture.Name == SupportedLanguages.zh_Hans)
            {
                image = new System.Windows.Media.Imaging.BitmapImage(new Uri("/BrainYogaJournal;component/Images/SplashScreen/Splash_zh_Hans.png", UriKind.Relative));
            }
            else if (currentCulture.Name == SupportedLanguages.zh_Hant)
            {
                image = new System.Windows.Media.Imaging.BitmapImage(new Uri("/BrainYogaJournal;component/Images/SplashScreen/Splash_zh_Hant.png", UriKind.Relative));
            }
            else if (currentCulture.Name == SupportedLanguages.ko)
            {
                image = new System.Windows.Media.Imaging.BitmapImage(new Uri("/BrainYogaJournal;component/Images/SplashScreen/Splash_ko.png", UriKind.Relative));
            }
            else
            {
                image = new System.Windows.Media.Imaging.BitmapImage(new Uri("/BrainYogaJournal;component/Images/SplashScreen/Splash_en_US.png", UriKind.Relative));
            }

            // If the chosen image cannot be loaded, ib_ImageFailed replaces the brush with one
            // that uses the English splash.
            imageBrush.ImageFailed += new EventHandler<ExceptionRoutedEventArgs>(ib_ImageFailed);

            imageBrush.ImageSource = image;
            imageBrush.Stretch = Stretch.Fill;

            LoadingGrid.Background = imageBrush;



        }

        void ib_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            System.Windows.Media.Imaging.BitmapImage image;
            ImageBrush imageBrush = new ImageBrush();

            image = new System.Windows.Media.Imaging.BitmapImage(new Uri("/BrainYogaJournal;component/Images/SplashScreen/Splash_en_US.png", UriKind.Relative));
           
            imageBrush.ImageSource = image;
            imageBrush.Stretch = Stretch.Fill;

            LoadingGrid.Background = imageBrush;

        }

        /// <summary>
        /// Fades LoadingGrid in over 2 seconds and starts the spinner; the end of the fade starts
        /// the next step.
        /// </summary>
        void SplashScreen_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeFadingAnimation(false, 2.0, LoadingGrid, NeuroSkySplashLoaded);
            InitializeLoadingAnimation();
        }

        /// <summary>
        /// Once the localized splash is fully shown, neuroskySplash fades out over 3 seconds, and
        /// the end of that fade starts data loading.
        /// </summary>
        void NeuroSkySplashLoaded(object sender, EventArgs e)
        {
            
            InitializeFadingAnimation(true, 3.0, neuroskySplash, NeuroSkySplashCompleted);
        }

        /// <summary>
        /// Spins animatedImage one full turn every 5 seconds, repeating without end.
        /// </summary>
        private void InitializeLoadingAnimation()
        {
            DoubleAnimation animation = new DoubleAnimation();

            Storyboard storyboard = new Storyboard();

            animation.Duration = new Duration(TimeSpan.FromSeconds(5.0));
            RotateTransform transform = new RotateTransform();
            animatedImage.RenderTransform = transform;
            // An origin of (0.5, 0.5) rotates the image about its centre rather than its top-left
            // corner.
            animatedImage.RenderTransformOrigin = new Point(0.5, 0.5);

            animation.From = 0;
            animation.To = 360;
            animation.BeginTime = new TimeSpan(0);

            storyboard.Children.Add(animation);


            Storyboard.SetTarget(animation, transform);
            Storyboard.SetTargetProperty(animation, new PropertyPath(RotateTransform.AngleProperty));

            storyboard.RepeatBehavior = RepeatBehavior.Forever;

            storyboard.Begin();

        }

        /// <summary>
        /// Animates the target's Opacity once over the given number of seconds, from 0 to 1, or
        /// from 1 to 0 when isReverse is true. It calls eventHandler on completion if one is given.
        /// Each call creates its own storyboard.
        /// </summary>
        private void InitializeFadingAnimation(bool isReverse, double duration, UIElement target, EventHandler eventHandler)
        {
            DoubleAnimation animation = new DoubleAnimation();

            Storyboard storyboard = new Storyboard();

            if (isReverse)
            {

                animation.Duration = new Duration(TimeSpan.FromSeconds(duration));
                animation.From = 1;
                animation.To = 0;
                
            }
            else
            {
                animation.Duration = new Duration(TimeSpan.FromSeconds(duration));
                animation.From = 0;
                animation.To = 1;
                
            }

            animation.BeginTime = new TimeSpan(0);
            storyboard.Children.Add(animation);

            Storyboard.SetTarget(animation, target);
            Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));

            storyboard.RepeatBehavior = new RepeatBehavior(1.0);

            if (eventHandler != null)
            {
                storyboard.Completed += eventHandler;
            }
            storyboard.Begin();

        }

        /// <summary>
        /// Initializes persistence off the UI thread, then chooses between the sign-in dialog and
        /// loading the remembered user.
        /// </summary>
        void NeuroSkySplashCompleted(object sender, EventArgs e)
        {
            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += ( bwSender, dwea ) =>
            {
                p.InitializePersistance();
            };


            worker.RunWorkerCompleted += ( bwSender, rwcea ) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Stored data that could not be read stops the start here, so nothing is
                    // shown or saved in its place.
                    if (rwcea.Error != null)
                    {
                        ShowLoadError(rwcea.Error);
                        return;
                    }
                    // Guid.Empty means no current user is set, so the splash is shown fully, the
                    // spinner is hidden and the sign-in dialog opens.
                    if (p.CurrentUser == Guid.Empty)
                    {
                        LoadingGrid.Opacity = 1;

                        loginWindow = new LoginWindow();
                        animatedImage.Visibility = System.Windows.Visibility.Collapsed;
                        loginWindow.Closed += new EventHandler(loginWindow_Closed);
                        loginWindow.Show();
                    }
                    else
                    {
                        LoadCalendar(p.CurrentUser);
                    }
                }));
                
            };

            worker.RunWorkerAsync();
        }

        /// <summary>
        /// After the final fade, the control removes itself from the application's control
        /// container, leaving MainPage in place.
        /// </summary>
        void FadeOutAnimationCompleted(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                BrainYogaJournalApplication.GetCurrentApplication().GetControlContainer.RemoveControl(this);
            }));
        }

        /// <summary>
        /// The dialog is reopened each time it closes without a confirmed, non-empty user, so
        /// startup cannot go on until one is chosen.
        /// </summary>
        private void loginWindow_Closed(object sender, EventArgs e)
        {
            if (loginWindow.SelectedUserID != Guid.Empty && loginWindow.DialogResult == true)
            {
                LoadCalendar(loginWindow.SelectedUserID);
            }
            else
            {
                loginWindow.Show();
            }
        }



        /// <summary>
        /// Selects the user off the UI thread, with a half-second pause. On success it loads
        /// profile settings, adds a new MainPage to the container and fades this control out over 2
        /// seconds.
        /// </summary>
        private void LoadCalendar(Guid selectedUserID)
        {
            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += ( bwSender, dwea ) =>
            {
                p.SelectUser(selectedUserID);
                Thread.Sleep(500);
            };

            worker.RunWorkerCompleted += ( bwSender, rwcea ) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A user whose data could not be read is not opened; the sign-in dialog comes
                    // back under the message, so another user can be chosen.
                    if (rwcea.Error != null)
                    {
                        loginWindow.Show();
                        ShowLoadError(rwcea.Error);
                        return;
                    }
                    animatedImage.Visibility = System.Windows.Visibility.Visible;
                    BrainYogaJournalApplication.GetCurrentApplication().LoadProfileSettings();

                    MainPage mp = new MainPage();

                    UserControlContainer container = BrainYogaJournalApplication.GetCurrentApplication().GetControlContainer;

                    container.AddControl(mp);

                    InitializeFadingAnimation(true, 2.0, LayoutRoot, FadeOutAnimationCompleted);
                }));
            };

            worker.RunWorkerAsync();
        }

        private void ShowLoadError(Exception error)
        {
            // Shows the exception's message with the cancel button hidden, leaving OK as the only
            // choice.
            CustomMessageBox msg = new CustomMessageBox();
            msg.Message = error.Message;
            msg.CancelButton.Visibility = System.Windows.Visibility.Collapsed;
            msg.Show();
        }

        private LoginWindow loginWindow;
        /// <summary>
        /// The shared Persistence instance is read from the application resources under the key
        /// Persistance when this control is created.
        /// </summary>
        private Persistence p = (Persistence)Application.Current.Resources["Persistance"];
    }
}
