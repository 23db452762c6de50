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
            string current = db.GetPassword();
            try
            {
                ChangePasswordViewModel vm = new ChangePasswordViewModel();
                vm.OldPassword.Something = current + "wrong";
                vm.NewPassword1.Something = "n3w";
                vm.NewPassword2.Something = "n3w";
                Assert.False(vm.ChangePasswordCommand.CanExecute(null));
                Assert.Equal("Incorrect Password!", vm.ErrorMsg.Something);
                vm.OldPassword.Something = current;
                vm.NewPassword2.Something = "other";
                Assert.False(vm.ChangePasswordCommand.CanExecute(null));
                Assert.Equal("New passwords input are inconsistent", vm.ErrorMsg.Something);
                vm.NewPassword2.Something = "n3w";
                Assert.True(vm.ChangePasswordCommand.CanExecute(null));

                // What DoChangePassword stores, without its dialog.
                db.UpdatePassword(vm.NewPassword1.Something);
                Assert.Equal(1, db.CheckUserInfo("admin", "n3w").Item2);
                Assert.Equal(-1, db.CheckUserInfo("admin", current).Item2);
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
            db.SaveInSMSInfo("1-1", "3001", "to be emptied", "false", DateTime.Now);
            EmptyInBoxViewModel vm = new EmptyInBoxViewModel();
            Assert.False(vm.EmptyInBoxCommand.CanExecute(null));
            vm.OldPassword.Something = db.GetPassword() + "x";
            Assert.False(vm.EmptyInBoxCommand.CanExecute(null));
            Assert.Equal("Incorrect Password!", vm.ErrorMsg.Something);
            vm.OldPassword.Something = db.GetPassword();
            Assert.True(vm.EmptyInBoxCommand.CanExecute(null));
            Assert.Equal("", vm.ErrorMsg.Something);

            // What DoEmptyInBox runs, without its dialog.
            Assert.True(db.DeleteAllInSMS() >= 1);
            Assert.Empty(db.SyncSMSInfoToView());
        }
    }
}
