/*
 * Tests the password dialogs. Their commands' CanExecute sets ErrorMsg, so the message is read
 * right after each check. The store calls that each dialog's command runs are made directly, and
 * the stored password is restored in finally so other tests still log in.
 */
using System;
using BrineRex.DataAccess;
using BrineRex.ViewModel;
using Xunit;

namespace BrineRex.Tests
{
    [Collection("Database")]
    public class SettingsTests
    {
        [Fact]
        public void ChangePasswordChecksTheOldAndBothNewPasswordsThenStoresIt()
        {
            LocalDataAccess db = LocalDataAccess.GetInstance();
            // Saved so that finally can put it back whatever the assertions do.
            string current = db.GetPassword();
            try
            {
                ChangePasswordViewModel vm = new ChangePasswordViewModel();
                vm.OldPassword.Text = current + "wrong";
                vm.NewPassword1.Text = "n3w";
                vm.NewPassword2.Text = "n3w";
                Assert.False(vm.ChangePasswordCommand.CanExecute(null));
                // The old password is checked first, even while the two new ones agree.
                Assert.Equal("Incorrect Password!", vm.ErrorMsg.Text);
                vm.OldPassword.Text = current;
                vm.NewPassword2.Text = "other";
                Assert.False(vm.ChangePasswordCommand.CanExecute(null));
                Assert.Equal("New passwords input are inconsistent", vm.ErrorMsg.Text);
                vm.NewPassword2.Text = "n3w";
                Assert.True(vm.ChangePasswordCommand.CanExecute(null));

                // What DoChangePassword stores, without its dialog.
                db.UpdatePassword(vm.NewPassword1.Text);
                Assert.Equal(1, db.CheckUserInfo("admin", "n3w").Item2);
                Assert.Equal(-1, db.CheckUserInfo("admin", current).Item2);
                // A freshly built EmptyInBoxViewModel reads the new password from the store.
                Assert.Equal("n3w", new EmptyInBoxViewModel().CorrectPassword);
            }
            finally
            {
                db.UpdatePassword(current);
            }
        }

        [Fact]
        public void EmptyInboxAsksForThePasswordThenEmptiesTheStore()
        {
            LocalDataAccess db = LocalDataAccess.GetInstance();
            // Ensures at least one inbox row exists, so the delete count below is at least 1.
            db.SaveInSMSInfo("1-1", "3001", "to be emptied", "false", DateTime.Now);
            EmptyInBoxViewModel vm = new EmptyInBoxViewModel();
            // An empty password field cannot run the command.
            Assert.False(vm.EmptyInBoxCommand.CanExecute(null));
            vm.OldPassword.Text = db.GetPassword() + "x";
            Assert.False(vm.EmptyInBoxCommand.CanExecute(null));
            Assert.Equal("Incorrect Password!", vm.ErrorMsg.Text);
            vm.OldPassword.Text = db.GetPassword();
            Assert.True(vm.EmptyInBoxCommand.CanExecute(null));
            // A correct password clears the earlier error message.
            Assert.Equal("", vm.ErrorMsg.Text);

            // What DoEmptyInBox runs, without its dialog.
            Assert.True(db.DeleteAllInSMS() >= 1);
            Assert.Empty(db.SyncSMSInfoToView());
        }
    }
}
