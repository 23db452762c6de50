/*
 * Drives the change-password dialog. The stored password is read once in the constructor, and each
 * edit of the three inputs makes the command ask CanExecute again. The CanExecute check both
 * decides whether saving is allowed and sets the text shown through ErrorMsg. Saving writes
 * NewPassword1 through LocalDataAccess and closes the root dialog.
 */
using MaterialDesignThemes.Wpf;
using System;
using BrineRex.Common;
using BrineRex.DataAccess;
using BrineRex.Model;

namespace BrineRex.ViewModel
{
    public class ChangePasswordViewModel : NotifyBase
    {
        #region......
        /// <summary>
        /// This is loaded once at construction, so a change made elsewhere while the dialog is open
        /// is not seen here.
        /// </summary>
        public string CorrectPassword = null;

        public StringModel ErrorMsg { get; set; }
        public StringModel OldPassword { get; set; }
        public StringModel NewPassword1 { get; set; }
        public StringModel NewPassword2 { get; set; }
        public CommandBase ChangePasswordCommand { get; set; }
        #endregion

        #region ctor
        /// <summary>
        /// ctor to initialize command object
        /// and command hanler
        /// </summary>
        public ChangePasswordViewModel()
        {
            ChangePasswordCommand = new CommandBase();
            ChangePasswordCommand.DoExecute = new Action<object>(DoChangePassword);
            ChangePasswordCommand.DoCanExecute = new Func<object, bool>(DoCanChangePassword);

            ErrorMsg = new StringModel();
            OldPassword = new StringModel();
            NewPassword1 = new StringModel();
            NewPassword2 = new StringModel();

            // ErrorMsg is not wired to this handler, because its text is written by
            // DoCanChangePassword itself.
            OldPassword.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ReCheckSaveChanged);
            NewPassword1.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ReCheckSaveChanged);
            NewPassword2.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ReCheckSaveChanged);

            CorrectPassword = LocalDataAccess.GetInstance().GetPassword();
        }
        /// <summary>
        /// handler method to revalidate delegate state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReCheckSaveChanged(object sender, EventArgs e)
        {
            ChangePasswordCommand.RaiseCanExecuteChanged();
        }
        #endregion



        #region delegate for command
        /// <summary>
            /// delegate method to execute when command is clicked
            /// </summary>
            /// <param name="o"></param>
        public void DoChangePassword(object o)
        {

            // Only NewPassword1 is written. The command is enabled only when it equals
            // NewPassword2 and OldPassword equals CorrectPassword.
            LocalDataAccess.GetInstance().UpdatePassword(NewPassword1.Text);
            
            // to close dialog
            DialogHost.GetInstance("RootDialog").InternalClose(true);
        }

        public bool DoCanChangePassword(object o)
        {
            // If any field is empty, the message is blanked with a single space rather than
            // showing an error, so the dialog stays quiet until all three fields are filled.
            if(string.IsNullOrEmpty(OldPassword.Text) || string.IsNullOrEmpty(NewPassword1.Text) || string.IsNullOrEmpty(NewPassword2.Text))
            {
                this.ErrorMsg.Text = " ";
                return false;
            }
            // The checks run in order, so a wrong old password is reported before a mismatch of
            // the new ones. The comparison is exact and case-sensitive.
            if(OldPassword.Text != CorrectPassword)
            {
                this.ErrorMsg.Text = "Incorrect Password!";
                return false;
            }
            if (NewPassword1.Text != NewPassword2.Text)
            {
                this.ErrorMsg.Text = "New passwords input are inconsistent";
                return false;
            }
            // Passing every check also clears any earlier error text.
            this.ErrorMsg.Text = " ";
            return true;
        }


        #endregion
    }
}
