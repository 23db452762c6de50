/*
 * Backs the dialog that calls DeleteAllInSMS, guarded by the same password check as the
 * empty-contacts dialog. The password is read once, at construction. Every change to OldPassword
 * re-queries the command, whose check sets ErrorMsg as a side effect. Executing deletes and then
 * closes the RootDialog host.
 */
using MaterialDesignThemes.Wpf;
using System;
using BrineRex.Common;
using BrineRex.Model;
using BrineRex.DataAccess;

namespace BrineRex.ViewModel
{
    public class EmptyInBoxViewModel : NotifyBase
    {
        public StringModel ErrorMsg { get; set; }
        public StringModel OldPassword { get; set; }
        public CommandBase EmptyInBoxCommand { get; set; }
        public string CorrectPassword;
        public EmptyInBoxViewModel()
        {
            EmptyInBoxCommand = new CommandBase();
            EmptyInBoxCommand.DoExecute = DoEmptyInBox;
            EmptyInBoxCommand.DoCanExecute = DoCanEmptyInBox;
            ErrorMsg = new StringModel();
            OldPassword = new StringModel();
            OldPassword.PropertyChanged += ReCheckSaveChanged;
            CorrectPassword = LocalDataAccess.GetInstance().GetPassword();
        }
        private void ReCheckSaveChanged(object sender, EventArgs e)
        {
            EmptyInBoxCommand.RaiseCanExecuteChanged();
        }

        public void DoEmptyInBox(object o)
        {
            LocalDataAccess.GetInstance().DeleteAllInSMS();

            DialogHost.GetInstance("RootDialog").InternalClose(true);
        }

        /// <summary>
        /// Typing "abc" against a stored "abd" shows "Incorrect Password!" and keeps the button
        /// off; clearing the box removes the message but still keeps it off.
        /// </summary>
        public bool DoCanEmptyInBox(object o)
        {
            if (string.IsNullOrEmpty(OldPassword.Text))
            {
                ErrorMsg.Text = "";
                return false;
            }
            else if (OldPassword.Text != CorrectPassword)
            {
                ErrorMsg.Text = "Incorrect Password!";
                return false;
            }
            else
            {
                ErrorMsg.Text = "";
                return true;
            }
        }
    }
}
