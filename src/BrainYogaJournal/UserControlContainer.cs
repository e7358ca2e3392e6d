using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BrainYogaJournal
{
    /// <summary>
    /// The application's root visual: a grid of the controls shown, later ones laid over earlier
    /// ones.
    /// </summary>
    public class UserControlContainer : UserControl
    {
        private Grid layoutRoot = new Grid();

        public UserControlContainer()
        {
            Content = layoutRoot;
        }

        /// <summary>
        /// Shows only the given control.
        /// </summary>
        public void SwitchControl(UIElement control)
        {
            layoutRoot.Children.Clear();
            layoutRoot.Children.Add(control);
        }

        /// <summary>
        /// Lays the control over those already shown.
        /// </summary>
        public void AddControl(UIElement control)
        {
            layoutRoot.Children.Add(control);
        }

        public void RemoveControl(UIElement control)
        {
            layoutRoot.Children.Remove(control);
        }

        /// <summary>
        /// The shown control of that type, or null.
        /// </summary>
        public T GetControl<T>() where T : UIElement
        {
            return layoutRoot.Children.OfType<T>().FirstOrDefault();
        }
    }
}
