/*
 * Builds the application object: at construction it picks a thread culture from a saved settings
 * file or the machine culture, wires the lifetime events and loads App.xaml. On startup it makes
 * one container the root visual, and every later screen is swapped into that container. Inside the
 * browser it loads a fixed theme and shows the installation screen. Out of browser it creates the
 * persistence object, loads the user's theme and language, shows the splash screen and claims a
 * named local message channel. When that channel is already taken, the app shows a message box
 * whose closing closes the window. Unhandled exceptions are rethrown into the host page unless a
 * debugger is attached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Alchemy.Helpers;
using Alchemy.Hardware.Neurosky.ThinkGear;
using PersistenceLayer;
using System.Threading;
using System.Windows.Messaging;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Browser;
using System.Windows.Resources;
using BrainYogaJournal.Localization;
using BrainYogaJournal.Helpers;


namespace BrainYogaJournal
{
    public class BrainYogaJournalApplication : Application
    {
        #region Fields

        /// <summary>
        /// Makes InitializeComponent load App.xaml at most once.
        /// </summary>
        private bool _contentLoaded;
        /// <summary>
        /// Created only on the out-of-browser path and reused after that; it stays null inside the
        /// browser.
        /// </summary>
        Persistence persistance;
        /// <summary>
        /// Held in a field so the listening receiver lives as long as the application, not just the
        /// startup handler.
        /// </summary>
        LocalMessageReceiver receiver;
        /// <summary>
        /// Built during field initialization, before the constructor body, so it already exists
        /// when Startup assigns it as the root visual.
        /// </summary>
        UserControlContainer controlContainer = new UserControlContainer();
        #endregion Fields

        #region Methods

        // InitializeComponent()
        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (this._contentLoaded) return;

            this._contentLoaded = true;

            LoadComponent(this, new System.Uri("/BrainYogaJournal;component/App.xaml", System.UriKind.Relative));

        }

        public static BrainYogaJournalApplication GetCurrentApplication()
        {
            // The cast throws InvalidCastException if the running Application is some other type.
            return (BrainYogaJournalApplication)Application.Current;
        }

        public UserControlContainer GetControlContainer
        {
            get { return controlContainer; }
        }

        // constructor
        public BrainYogaJournalApplication()
        {
            // Runs before Startup is wired and before App.xaml loads, so later resource lookups
            // see the chosen culture.
            InitializeCultureToSupportedLanguage();
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;

            InitializeComponent();

        }


        /// <summary>
        /// This method takes the computer's current language and culture settings and converts it to one of our supportd languages. 
        /// If the language isn't supported, the language defaults to en-US. If we support a neutral specific specific language 
        /// ex. zh- ,pass that to the CheckSettingsFile to get the user's saved culture and ResxNeutral Language file.
        /// </summary>


        public void InitializeCultureToSupportedLanguage()
        {
            CultureInfo ci = CheckSettingsFile();

            // Only these three culture names are kept as they are; every other result, en-US
            // included, takes the en-US branch.
            if (ci.Name == SupportedLanguages.zh_Hans || ci.Name == SupportedLanguages.zh_Hant || ci.Name == SupportedLanguages.ko)
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(ci.Name);
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(ci.Name);
                }
                else
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(SupportedLanguages.en_US);
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(SupportedLanguages.en_US);
                }

            }
        
        /// <summary>
        /// Uses the whole file content as a culture name and passes the result through
        /// GetNeutralCulture; if opening, reading or parsing throws, it falls back to the thread's
        /// current culture instead.
        /// </summary>
        public CultureInfo CheckSettingsFile()
        {
            System.IO.FileStream myReadStream;
            System.IO.StreamReader myStreamReader;
            try
            {
                myReadStream = System.IO.File.Open(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\BrainYogaJournal\\Settings.txt", System.IO.FileMode.Open, System.IO.FileAccess.Read);
                myStreamReader = new System.IO.StreamReader(myReadStream);
                string languageCode = myStreamReader.ReadToEnd();
                // Closing the reader also closes the underlying file stream.
                myStreamReader.Close();
                return ResourceHelper.GetNeutralCulture(new CultureInfo(languageCode));
            }
            catch
            {
                return ResourceHelper.GetNeutralCulture(Thread.CurrentThread.CurrentCulture);
            }

        }




        // Application Events
        private void Application_Startup(object sender, StartupEventArgs e)
        {

            try
            {
                // Sets the root visual and the first screen before Listen, so a later listen
                // failure can still swap the screen.
                InitializeApplication("Theme1.xaml", "ApplicationIcons.xaml");
                if (Current.IsRunningOutOfBrowser)
                {
                    // Only one receiver can listen on a given name, so a second running instance
                    // gets ListenFailedException from Listen.
                    receiver = new LocalMessageReceiver("BrainYogaJournal");
                    receiver.Listen();
                }

            }
            catch (ListenFailedException)
            {
                Grid grid = new Grid();
                // The root visual can be set only once, so the grid takes the splash screen's
                // place in the container. The box waits for the grid to load, so it opens over a
                // live visual tree.
                grid.Loaded += new RoutedEventHandler(grid_Loaded);
                controlContainer.SwitchControl(grid);
            }

        }

        void grid_Loaded(object sender, RoutedEventArgs e)
        {
            CustomMessageBox cw = new CustomMessageBox();
            cw.Message = AppStrings.AlreadyRunning;
            cw.HasCloseButton = true;
            // With Cancel hidden, the close button is the only way out of the box.
            cw.CancelButton.Visibility = System.Windows.Visibility.Collapsed;
            cw.Closed += new EventHandler(cw_Closed);
            cw.Show();
        }

        void cw_Closed(object sender, EventArgs e)
        {
            // Closing the box ends this second instance by closing its out-of-browser window.
            Current.MainWindow.Close();
        }
       

        public void InitializeApplication(string themeFile, string iconFile)
        {
            // The root visual can be assigned only once, so later screens change through
            // SwitchControl instead.
            this.RootVisual = controlContainer;
            this.controlContainer.IsHitTestVisible = true;
            this.controlContainer.MouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(controlContainer_MouseRightButtonDown);



            if (!Application.Current.IsRunningOutOfBrowser)
            {
                LoadInstallSettings();
                controlContainer.SwitchControl(new InstallationScreen());
            }
            else
            {
                // Keeps an existing persistence object if this method runs again.
                if (persistance == null)
                {
                    persistance = new Persistence();
                }
                InitializeApplicationResources(themeFile, iconFile);
            }

        }

        void controlContainer_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Marking right-clicks handled stops Silverlight's default context menu from opening
            // over the app.
            e.Handled = true;
        }


        public void InitializeApplicationResources(string themeFile, string iconFile)
        {
            // Resources are loaded before the splash screen is created, so its bindings and styles
            // can resolve.
            LoadProfileSettings();
            controlContainer.SwitchControl(new SplashScreen());

        }
        public  void LoadInstallSettings()
        {
            // Clearing first prevents a duplicate-key ArgumentException from the Add below if
            // resources were loaded before.
            Application.Current.Resources.Clear();
            Application.Current.Resources.MergedDictionaries.Clear();
            ResourceDictionary theme = new ResourceDictionary();
            theme.Source = new Uri("/BrainYogaJournal;component/Themes/theme1.xaml", UriKind.Relative);
            Application.Current.Resources.Add("LocalizedStrings", new LocalizedStrings());
            Application.Current.Resources.MergedDictionaries.Add(theme);
        }

        public void LoadProfileSettings(string themeFile)
        {
            Application.Current.Resources.Clear();
            Application.Current.Resources.MergedDictionaries.Clear();

            ResourceDictionary theme = new ResourceDictionary();
            // For example, "Theme1.xaml" becomes "/BrainYogaJournal;component/Themes/Theme1.xaml".
            theme.Source = new Uri("/BrainYogaJournal;component/Themes/" + themeFile, UriKind.Relative);

            ResourceDictionary icons = new ResourceDictionary();
            Application.Current.Resources.Add("LocalizedStrings", new LocalizedStrings());
            // Exposes the persistence object to XAML under the key "Persistance".
            Application.Current.Resources.Add("Persistance", persistance);
            Application.Current.Resources.MergedDictionaries.Add(theme);
            Application.Current.Resources.MergedDictionaries.Add(icons);
        }

        /// <summary>
        /// Requires persistance to be set already, because it reads CurrentUser straight away.
        /// </summary>
        public void LoadProfileSettings()
        {
            string settingsTheme = "Theme1.xaml";
            // Guid.Empty means no user is selected, so the default theme and the constructor's
            // culture stay.
            if (persistance.CurrentUser != Guid.Empty)
            {
                string themeFile = persistance.GetUserTheme(persistance.CurrentUser);
                string languageCode = persistance.GetUserLanguage(persistance.CurrentUser);

                // A null or empty stored theme keeps "Theme1.xaml".
                if (themeFile != null && themeFile != "")
                    settingsTheme = themeFile;

                if (languageCode != null && languageCode != "")
                {
                    // Overrides the culture chosen at construction with the user's stored
                    // language.
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(languageCode);
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(languageCode);
                }
            }


            LoadProfileSettings(settingsTheme);

        }

        private void Application_Exit(object sender, EventArgs e)
        {
        }
        private void Application_UnhandledException(object sender,
                         ApplicationUnhandledExceptionEventArgs e)
        {
            // With a debugger attached the exception stays unhandled so the debugger can break on
            // it.
            if (!System.Diagnostics.Debugger.IsAttached)
            {
                // Native Silverlight reporting
                e.Handled = true;
                // Deferred through the dispatcher so the report runs after this handler returns.
                Deployment.Current.Dispatcher.BeginInvoke(delegate { ReportErrorToDOM(e); });
            }

        }

        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            try
            {
                string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Escapes the text for a JavaScript double-quoted string: backslashes are doubled,
                // double quotes become single quotes and line breaks become a literal \n, so a\b"c
                // becomes a\\b'c.
                errorMsg = errorMsg.Replace("\\", "\\\\").Replace('"', '\'').Replace("\r\n", @"\n");
                errorMsg = errorMsg.Replace("\n", @"\n").Replace("\r", @"\n");
                // The thrown script error surfaces the message in the host page; if the page
                // bridge is unavailable, the empty catch drops the report.
                System.Windows.Browser.HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + errorMsg + "\");");
            }
            catch (System.Exception)
            {
            }
        }
        #endregion Methods
    }
}
