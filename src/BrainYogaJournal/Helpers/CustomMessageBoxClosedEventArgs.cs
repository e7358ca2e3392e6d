/*
 * Event data for a closed custom message box. It carries the nullable dialog result given to the
 * constructor, which cannot be changed afterwards; null, true and false all pass through
 * unchanged.
 */
#region Using Directives

using System.Windows;
using System;

#endregion


namespace BrainYogaJournal.Helpers
{
    /// <summary>
    /// Customized CustomMessageBox Closed Event.
    /// </summary>
    public class CustomMessageBoxClosedEventArgs : System.EventArgs
    {
        private Nullable<bool> dialogResult;

        // The user's verification result.
        public Nullable<bool> DialogResult { get { return dialogResult; } }

        public CustomMessageBoxClosedEventArgs(Nullable<bool> result)
        {
            this.dialogResult = result;
        }

    }
}
