/*
 * A modal dialog with OK and Cancel buttons whose message, title, text width and button tooltip
 * texts are supplied through write-only properties. Clicking a button records true or false and
 * closes the window, and OnClosed hands that result to Closed handlers inside
 * CustomMessageBoxClosedEventArgs. Right clicks on the window are swallowed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BrainYogaJournal.Helpers
{
    public partial class CustomMessageBox : ChildWindow
    {
        #region Data
        /// <summary>
        /// Stays null when the window is closed by anything other than the OK or Cancel button.
        /// </summary>
        private bool? dialogResult = null;
        #endregion

        #region INITIALIZATION
        public CustomMessageBox()
        {
            InitializeComponent();
            InitializeButtonAnimationEvents();
            MouseRightButtonDown += new MouseButtonEventHandler(CustomMessageBox_MouseRightButtonDown);
        }
        void CustomMessageBox_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //so that a submenu doesnt show up on rightbutton click
            e.Handled = true;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The new modifier hides ChildWindow.DialogResult, so callers reading through this type
        /// see only the value set by the two button handlers, never the base property.
        /// </summary>
        new public Boolean? DialogResult
        {
            get { return dialogResult; }
        }
        public String Message
        {
            set
            {
                messageTextBlock.Text = value;
            }
        }
        public String MessageBoxTitle
        {
            set
            {
                base.Title = value;
            }
        }
        public int MaxMessageWidth
        {
            set
            {
                messageTextBlock.MaxWidth = value;
            }
        }
        /// <summary>
        /// The text becomes the button's tooltip content, not its visible caption.
        /// </summary>
        public String OkButtonText
        {
            set
            {
                okToolTip.Content = value;
            }
        }
        public String CancelButtonText
        {
            set
            {
                cancelToolTip.Content = value;
            }
        }
        #endregion

        #region Functions
        private void InitializeButtonAnimationEvents()
        {
            this.OKButton.MouseEnter += new MouseEventHandler(ToolButtonAnimationHelper.ToolbarButton_MouseEnter);
            this.OKButton.MouseLeave += new MouseEventHandler(ToolButtonAnimationHelper.ToolbarButton_MouseLeave);
            this.CancelButton.MouseEnter += new MouseEventHandler(ToolButtonAnimationHelper.ToolbarButton_MouseEnter);
            this.CancelButton.MouseLeave += new MouseEventHandler(ToolButtonAnimationHelper.ToolbarButton_MouseLeave);
        }
        #endregion

        #region Events
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Set before Close so that OnClosed, which runs during Close, reports this value.
            dialogResult = true;
            Close();
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            dialogResult = false;
            Close();
        }
        /// <summary>
        /// Closed handlers receive a CustomMessageBoxClosedEventArgs carrying the result instead of
        /// the incoming args and can cast to read it.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(new CustomMessageBoxClosedEventArgs(dialogResult));
        }
        #endregion
    }
}
