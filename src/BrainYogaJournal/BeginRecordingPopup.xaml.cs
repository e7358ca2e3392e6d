using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BrainYogaJournal.Localization;
using Alchemy.Hardware;
using Alchemy.Hardware.Neurosky.ThinkGear;

namespace BrainYogaJournal
{
    /// <summary>
    /// Popup that shows the recorder tip
    /// </summary>
    public partial class BeginRecordingPopup : UserControl
    {
        /// <summary>
        /// Only ever set to true here, so Clicked stays true after the first click.
        /// </summary>
        private bool clicked = false;

        public BeginRecordingPopup()
        {
            InitializeComponent();
            tipText.FontSize = 12;
            tipText.Text = AppStrings.RecorderTip;
            // Marks right clicks as handled so the Silverlight context menu does not open over the
            // popup.
            this.MouseRightButtonDown += (sender, args) => { args.Handled = true; };
        }
        public bool Clicked
        {
            get
            {
                return clicked;
            }
        }
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            clicked = true;
            //set our poput to collapsed and entirely disable it so no mouse events have any effect on it
            this.Visibility = Visibility.Collapsed;
            this.IsEnabled = false;
        }
        private void Image_MouseEnter(object sender, MouseEventArgs e)
        {
            // Full opacity while hovering over the image, and 0.7 otherwise.
            this.Opacity = 1;
        }
        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Opacity = 0.7;
        }
    }
}
