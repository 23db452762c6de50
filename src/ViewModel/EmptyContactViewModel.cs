/*
 * Backs the dialog that calls DeleteAllContactInfo after a password check. The stored password is
 * read once, when the dialog is built. Each change to OldPassword re-queries the command, and that
 * query also sets ErrorMsg. Executing deletes and then closes the RootDialog host.
 */
using MaterialDesignThemes.Wpf;
using System;
using BrineRex.Common;
using BrineRex.Model;
using BrineRex.DataAccess;

namespace BrineRex.ViewModel
{
    public class EmptyContactViewModel : NotifyBase
    {
        public StringModel ErrorMsg { get; set; }
        public StringModel OldPassword { get; set; }
        public CommandBase EmptyContactCommand { get; set; }
        public string CorrectPassword;
        public EmptyContactViewModel()
        {
            EmptyContactCommand = new CommandBase();
            EmptyContactCommand.DoExecute = DoEmptyContact;
            EmptyContactCommand.DoCanExecute = DoCanEmptyContact;
            ErrorMsg = new StringModel();
            OldPassword = new StringModel();
            OldPassword.PropertyChanged += ReCheckSaveChanged;
            CorrectPassword = LocalDataAccess.GetInstance().GetPassword();
        }
        private void ReCheckSaveChanged(object sender, EventArgs e)
        {
            EmptyContactCommand.RaiseCanExecuteChanged();
        }

        public void DoEmptyContact(object o)
        {
            LocalDataAccess.GetInstance().DeleteAllContactInfo();

            DialogHost.GetInstance("RootDialog").InternalClose(true);
        }

        /// <summary>
        /// Runs whenever the command is queried, so it also updates the message. Empty input clears
        /// it, a mismatch shows "Incorrect Password!", and only an exact, case-sensitive match
        /// enables the button.
        /// </summary>
        public bool DoCanEmptyContact(object o)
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
