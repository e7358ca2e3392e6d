/*
 * Dialog for choosing, adding and removing users kept in the application-wide Persistence object
 * taken from the resources. The list is bound to that object's users. Picking an entry copies its
 * id into the field read through SelectedUserID and copies its name into the text box. Focusing
 * the text box clears the selection so a new name can be typed. Add and remove compare the typed
 * name with the listed ones, ignoring case and surrounding spaces, then call the store and rebuild
 * the list. OK closes the dialog with a true result only when an entry is selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BrainYogaJournal.Helpers;
using BrainYogaJournal.Localization;
using PersistenceLayer;

namespace BrainYogaJournal
{
    public partial class LoginWindow : ChildWindow
    {
        /// <summary>
        /// The as cast yields null when the resource is absent or is not a Persistence, and the
        /// constructor's call to updateList would then throw.
        /// </summary>
        private Persistence p = Application.Current.Resources["Persistance"] as Persistence;
        /// <summary>
        /// Id of the selected user, or Guid.Empty when nothing is selected;
        /// listUsers_SelectionChanged and tbUserName_GotFocus keep it in step with the list.
        /// </summary>
        private Guid selectedUserID = Guid.Empty;

        public LoginWindow()
        {
            InitializeComponent();

            InitializeButtonAnimationEvents();

            loginTip.Text = AppStrings.LoginIntro;

            updateList();

            // Marks every right-click inside the window as handled so it is not passed on.
            MouseRightButtonDown += ((sender,args) => {args.Handled = true;});
        }

        private void InitializeButtonAnimationEvents()
        {
            addUserBtn.MouseEnter += ToolButtonAnimationHelper.ToolbarButton_MouseEnter;
            addUserBtn.MouseLeave += ToolButtonAnimationHelper.ToolbarButton_MouseLeave;
            loginBtn.MouseEnter += ToolButtonAnimationHelper.ToolbarButton_MouseEnter;
            loginBtn.MouseLeave += ToolButtonAnimationHelper.ToolbarButton_MouseLeave;
            removeUserBtn.MouseEnter += ToolButtonAnimationHelper.ToolbarButton_MouseEnter;
            removeUserBtn.MouseLeave += ToolButtonAnimationHelper.ToolbarButton_MouseLeave;
        }

        private void updateList()
        {
            // An empty store leaves the list with no source, so listUsers.Items is empty and the
            // add and remove loops below find no match.
            if (p.Users.Count == 0)
                listUsers.ItemsSource = null;
            else
                listUsers.ItemsSource = p.Users;
            listUsers.DisplayMemberPath = "Name";
            listUsers.SelectionChanged += new SelectionChangedEventHandler(listUsers_SelectionChanged);
        }

        public Guid SelectedUserID { get { return selectedUserID; } }

        private void listUsers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection becomes null when the list is cleared or given a new source, as
            // tbUserName_GotFocus and updateList do, and the id then falls back to Guid.Empty.
            if (listUsers.SelectedItem != null)
            {
                selectedUserID = (listUsers.SelectedItem as User).Id;
                tbUserName.Text = (listUsers.SelectedItem as User).Name;
            }
            else
            {
                selectedUserID = Guid.Empty;
                tbUserName.Text = "";
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the ChildWindow. Without a selection the dialog stays
            // open and shows an information box with only an OK button.
            if (listUsers.SelectedItem != null)
                this.DialogResult = true;
            else
            {
                CustomMessageBox msg = new CustomMessageBox();
                msg.Width = 450;
                msg.MaxMessageWidth = 450;
                msg.Title= AppStrings.NoUserSelected;
                msg.Message = AppStrings.SelectUserError;
                msg.CancelButton.Visibility = Visibility.Collapsed;
                msg.Show();
            }
        }

        private void addUserBtn_Click(object sender, RoutedEventArgs e)
        {
            bool addUser = true;
            // Both sides are lowercased and trimmed, so "  Anna " counts as a duplicate of "anna".
            // The loop keeps going after a match, but the outcome is the same.
            var name = tbUserName.Text.ToLower().Trim();
            foreach (var item in listUsers.Items)
            {
                var user = item as User;
                var listName = user.Name.ToLower().Trim();
                if (listName == name)
                    addUser = false;
            }
            if (addUser)
            {
                // A name of only spaces trims to length zero and gets the blank-name message. A
                // valid name is stored as typed, without the trimming used for the comparison.
                if (name.Length > 0)
                {
                    p.AddUser(tbUserName.Text);
                    updateList();
                    tbUserName.Text = "";
                }
                else
                {
                    CustomMessageBox msg = new CustomMessageBox();
                    msg.Title = AppStrings.UnableToCreateUser;
                    msg.Message = AppStrings.UnableToCreateBlankUserName + Environment.NewLine + AppStrings.TryOtherName;
                    msg.CancelButton.Visibility = Visibility.Collapsed;
                    msg.Show();
                }
            }
            else
            {
                CustomMessageBox msg = new CustomMessageBox();
                msg.Title = AppStrings.UnableToCreateUser;
                msg.Message = tbUserName.Text + " " + AppStrings.UserAlreadyExists + Environment.NewLine + AppStrings.TryOtherName;
                msg.CancelButton.Visibility = Visibility.Collapsed;
                msg.Show();   
            }
        }

        private void tbUserName_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Typing into the box means entering a new name, so any current selection and its id are
        /// dropped. Clearing SelectedItem also raises SelectionChanged, which resets the same
        /// values.
        /// </summary>
        private void tbUserName_GotFocus(object sender, RoutedEventArgs e)
        {
            if (listUsers.SelectedItem != null)
            {
                listUsers.SelectedItem = null;
                selectedUserID = Guid.Empty;
                tbUserName.Text = "";
            } 
        }

        private void removeUserBtn_Click(object sender, RoutedEventArgs e)
        {
            bool deleteUser = false;
            var name = tbUserName.Text.ToLower().Trim();
            foreach (var item in listUsers.Items)
            {
                var user = item as User;
                var listName = user.Name.ToLower().Trim();
                if (listName == name)
                    deleteUser = true;
            }
            // Unlike add, this tests the untrimmed text, so an empty box does nothing at all,
            // while spaces alone go on to the match result.
            if (tbUserName.Text.Length > 0)
            {
                if (deleteUser)
                {
                    CustomMessageBox msg = new CustomMessageBox();
                    msg.MessageBoxTitle = AppStrings.DeleteUserTitle;
                    msg.Message = AppStrings.DeleteUserMessage + " " + tbUserName.Text;
                    msg.okToolTip.Content = AppStrings.Yes;
                    msg.cancelToolTip.Content = AppStrings.No;
                    msg.Show();
                    // Removal waits for the confirmation box to close; deleteUserMessage_Closed
                    // reads its answer.
                    msg.Closed += deleteUserMessage_Closed;
                }
                else
                {
                    CustomMessageBox msg = new CustomMessageBox();
                    msg.Title = AppStrings.UnableToRemoveUser;
                    msg.Message = AppStrings.UnableToRemoveUser + ": " + tbUserName.Text + Environment.NewLine + AppStrings.UserDoesNotExist;
                    msg.CancelButton.Visibility = Visibility.Collapsed;
                    msg.Show();
                }
            }
        }

        void deleteUserMessage_Closed(object sender, EventArgs e)
        {
            // DialogResult is null when the box closed without OK or Cancel. Only true removes the
            // user, passing the box's current text as typed, then rebuilds the list and empties
            // the box.
            bool? delete = (sender as CustomMessageBox).DialogResult;
            if (delete != null)
            {
                if ((bool)delete)
                {
                    p.RemoveUser(tbUserName.Text);
                    updateList();
                    tbUserName.Text = "";
                }
            }
        }
    }
}
