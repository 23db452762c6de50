/*
 * Backs the empty-outbox confirmation dialog. Its command stays disabled until the typed password
 * equals the one read from local storage. Running it deletes all sent SMS records and closes the
 * RootDialog host with true. Each change to OldPassword raises CanExecuteChanged, so
 * DoCanEmptyOutBox runs again and also sets the error text the dialog shows.
 */
using MaterialDesignThemes.Wpf;
using System;
using BrineRex.Common;
using BrineRex.Model;
using BrineRex.DataAccess;

namespace BrineRex.ViewModel
{
    public class EmptyOutBoxViewModel : NotifyBase
    {
        public StringModel ErrorMsg { get; set; }
        public StringModel OldPassword { get; set; }
        public CommandBase EmptyOutBoxCommand { get; set; }
        /// <summary>
        /// Filled by the constructor, and the check compares typed text against this copy.
        /// </summary>
        public string CorrectPassword;
        public EmptyOutBoxViewModel()
        {
            EmptyOutBoxCommand = new CommandBase();
            EmptyOutBoxCommand.DoExecute = DoEmptyOutBox;
            EmptyOutBoxCommand.DoCanExecute = DoCanEmptyOutBox;
            ErrorMsg = new StringModel();
            OldPassword = new StringModel();
            OldPassword.PropertyChanged += ReCheckSaveChanged;
            CorrectPassword = LocalDataAccess.GetInstance().GetPassword();
        }
        private void ReCheckSaveChanged(object sender, EventArgs e)
        {
            EmptyOutBoxCommand.RaiseCanExecuteChanged();
        }

        public void DoEmptyOutBox(object o)
        {
            LocalDataAccess.GetInstance().DeleteAllOutSMS();

            DialogHost.GetInstance("RootDialog").InternalClose(true);
        }

        public bool DoCanEmptyOutBox(object o)
        {

            // An empty box shows no error, so the message appears only once something wrong is
            // typed.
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
