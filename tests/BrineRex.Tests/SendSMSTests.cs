/*
 * Tests a send through SendSMSViewModel to numbers typed into the field and to a contact group
 * checked in the tree. Every recipient gets the "+44" prefix, and the UTF-8 content is kept as
 * typed. A second send on a span with no open GatewayPeer is expected to be recorded as Failed.
 * SelectedNumberList is static, so it is cleared before and after the test.
 */
using System.Collections.ObjectModel;
using System.Linq;
using BrineRex.DataAccess;
using BrineRex.Model;
using BrineRex.ViewModel;
using Xunit;

namespace BrineRex.Tests
{
    [Collection("Database")]
    public class SendSMSTests
    {
        [Fact]
        public void SendGoesToTypedAndCheckedNumbersWithTheCountryCodeAndIsRecorded()
        {
            int contact = LocalDataAccess.GetInstance().SaveContactInfo("Cy", "", "", "", "", "", "", "7003").Item2;
            int group = LocalDataAccess.GetInstance().SaveContactGroupInfo("send-test").Item2;
            LocalDataAccess.GetInstance().SaveGroupingInfo(group, new ObservableCollection<SelectContactModel> { new SelectContactModel { Id = contact } });
            var viewModel = new SendSMSViewModel();
            ContactsTreeViewModel.SelectedNumberList.Clear();
            // With no numbers and no content, sending is not allowed.
            Assert.False(viewModel.DoCanSendSMS(null));

            // Checking the group adds its member, 7003, to the recipients alongside the typed
            // numbers.
            ContactsTreeViewModel.SetTree("Family").Single().Children.Single(g => g.Name == "send-test").IsChecked = true;
            viewModel.phoneNumberModel.PhoneNumber = "7001,7002";
            viewModel.SelectedCountryCode = "+44";
            viewModel.smsModel.SMSContent = "Grüße 你好";
            viewModel.SelectedSpan = "5-1";
            Assert.True(viewModel.DoCanSendSMS(null));
            using (var peer = new GatewayPeer())
            {
                peer.LoggedInClient(5);
                viewModel.SendSMSAsync().Wait();
                // The lines are sorted before comparing, so the test does not depend on the order
                // of the sends.
                Assert.Equal(new[] { "1, +447001, Grüße 你好", "1, +447002, Grüße 你好", "1, +447003, Grüße 你好" },
                    peer.Printed(3).OrderBy(line => line));
            }
            viewModel.SelectedSpan = "6-1";
            // The number and the content are set again after the reset.
            viewModel.DoResetSMS(null);
            viewModel.phoneNumberModel.PhoneNumber = "7004";
            viewModel.smsModel.SMSContent = "Grüße 你好";
            viewModel.SendSMSAsync().Wait();

            var outbox = LocalDataAccess.GetInstance().SyncOutSMSToView().Where(row => row.Content == "Grüße 你好").ToList();
            // The three sends with a peer are recorded as Successful. The one to 7004, sent after
            // the peer was disposed, is recorded as Failed.
            Assert.Equal(new[] { "+447001", "+447002", "+447003" }, outbox.Where(row => row.State == "Successful").Select(row => row.Sender).OrderBy(s => s));
            Assert.Equal("+447004", outbox.Single(row => row.State == "Failed").Sender);
            ContactsTreeViewModel.SelectedNumberList.Clear();
        }
    }
}
