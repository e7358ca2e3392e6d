namespace BrainYogaJournal.Localization
{
    /// <summary>
    /// This class is used to provide the path for the localised strings.
    /// This has to accessed as a static resource in the hosting project using the namespace specified in the "Application.Resources" header
    /// For strings to show up in below, they must be a public static readonly property in this class
    /// </summary>
    public class LocalizedStrings
    {
        //The instance of the AppStrings, This instance will keep a property of the AppStrings object that holds the (public readonly static) strings
        private AppStrings applicationStrings = new AppStrings();

        /// <summary>
        /// XAML needs a public parameterless constructor to create this class as a resource.
        /// </summary>
        public LocalizedStrings()
        {
        }

        /// <summary>
        /// Bindings need an instance path, so XAML reaches the AppStrings members through this
        /// property.
        /// </summary>
        public AppStrings ApplicationStrings
        {
            get { return applicationStrings; }
        }
    }
}
