/*
 * Three tests of the inbox and outbox view models: searching by port, text, read state, send state
 * and time, then paging and deleting. The search model, page number and date range are static and
 * shared by every instance, so the tests set SearchText back to null and restore dates after use.
 * Each port is "1-" plus a GUID, so only this test's rows match.
 */
using System;
using System.Linq;
using BrineRex.DataAccess;
using BrineRex.ViewModel;
using Xunit;

namespace BrineRex.Tests
{
    [Collection("Database")]
    public class InboxOutboxTests
    {
        [Fact]
        public void InboxSearchFindsByTextTimePortAndUnreadThenMarksReadAndDeletes()
        {
            LocalDataAccess db = LocalDataAccess.GetInstance();
            string port = "1-" + Guid.NewGuid().ToString("N");
            // State is stored as the strings "false" (unread) and "true" (read); Item2 is the new
            // ID.
            int hello = db.SaveInSMSInfo(port, "1001", "hello there", "false", DateTime.Now).Item2;
            int read = db.SaveInSMSInfo(port, "1002", "seen", "true", DateTime.Now).Item2;
            int old = db.SaveInSMSInfo(port, "1003", "old one", "false", DateTime.Now.AddDays(-2)).Item2;
            // The same sender and text on another port must not appear in the results.
            db.SaveInSMSInfo("1-other", "1001", "hello there", "false", DateTime.Now);

            InBoxViewModel inbox = new InBoxViewModel();
            inbox.Port = port;
            // Unread only: the read row is excluded, and the two-day-old row falls outside the
            // default time range.
            inbox.ChipIsChecked = true;
            inbox.DoSearchSMS(null);
            Assert.Equal(new[] { hello }, inbox.InSMSList.Select(s => s.Id));
            inbox.ChipIsChecked = false;
            inbox.DoSearchSMS(null);
            Assert.Equal(new[] { hello, read }, inbox.InSMSList.Select(s => s.Id));
            InBoxViewModel.smsSearchModel.SearchText = "hello";
            inbox.DoSearchSMS(null);
            Assert.Equal(new[] { hello }, inbox.InSMSList.Select(s => s.Id));
            InBoxViewModel.smsSearchModel.SearchText = null;
            inbox.StartDate = DateTime.Now.AddDays(-3);
            inbox.DoSearchSMS(null);
            Assert.Equal(new[] { hello, read, old }, inbox.InSMSList.Select(s => s.Id));
            // TotalNo counts all three matches, as a string.
            Assert.Equal("3", InBoxViewModel.changePagemodel.TotalNo);

            Assert.Equal(1, db.UpdateInSMSState(hello));
            Assert.Equal("true", db.GetInSMSById(hello).State);
            inbox.ChipIsChecked = true;
            inbox.DoSearchSMS(null);
            Assert.Equal(new[] { old }, inbox.InSMSList.Select(s => s.Id));
            inbox.ChipIsChecked = false;

            inbox.DoSearchSMS(null);
            inbox.InSMSList.First(s => s.Id == read).IsSelected = true;
            inbox.DoDeleteSMS(null);
            inbox.DoSearchSMS(null);
            Assert.Equal(new[] { hello, old }, inbox.InSMSList.Select(s => s.Id));
            // Emptying the last of two pages steps back to page 1.
            for (int i = 0; i < 8; i++) db.SaveInSMSInfo(port, "1004", "page", "true", DateTime.Now);
            inbox.DoSearchSMS(null);
            inbox.DoOpenLastPage(null);
            inbox.IsAllDevicesSelected = true;
            // Deleting the only row on page 2 is expected to bring the page number back to 1.
            inbox.DoDeleteSMS(null);
            Assert.Equal(1, InBoxViewModel.currentPageNo);
            inbox.DoSearchSMS(null);
            inbox.IsAllDevicesSelected = true;
            // Page 1 now holds all nine remaining rows, so this deletes the rest.
            inbox.DoDeleteSMS(null);
            inbox.DoSearchSMS(null);
            Assert.Empty(inbox.InSMSList);
        }

        [Fact]
        public void OutboxSearchFiltersByStateAndTimeThenDeletes()
        {
            LocalDataAccess db = LocalDataAccess.GetInstance();
            string port = "1-" + Guid.NewGuid().ToString("N");
            // Outbox state is stored as the strings "Successful" and "Failed".
            int ok = db.SaveOutSMSInfo(port, "2001", "sent", "Successful").Item2;
            int failed = db.SaveOutSMSInfo(port, "2002", "not sent", "Failed").Item2;

            OutBoxViewModel outbox = new OutBoxViewModel();
            outbox.Port = port;
            outbox.SelectedState = "Failed";
            outbox.DoSearchSMS(null);
            Assert.Equal(new[] { failed }, outbox.OutSMSList.Select(s => s.Id));
            outbox.SelectedState = "Successful";
            outbox.DoSearchSMS(null);
            Assert.Equal(new[] { ok }, outbox.OutSMSList.Select(s => s.Id));
            Assert.Equal("2002", db.SyncOutSMSToView().Single(s => s.Id == failed).Sender);
            outbox.SelectedState = "All";
            outbox.DoSearchSMS(null);
            Assert.Equal(new[] { ok, failed }, outbox.OutSMSList.Select(s => s.Id));

            // Sent today: a range starting tomorrow finds nothing.
            outbox.StartDate = DateTime.Now.AddDays(1);
            outbox.EndDate = DateTime.Now.AddDays(1);
            outbox.DoSearchSMS(null);
            Assert.Empty(outbox.OutSMSList);
            outbox.StartDate = DateTime.Now;
            outbox.EndDate = DateTime.Now;

            outbox.DoSearchSMS(null);
            outbox.OutSMSList.First(s => s.Id == ok).IsSelected = true;
            outbox.DoDeleteSMS(null);
            outbox.DoSearchSMS(null);
            Assert.Equal(new[] { failed }, outbox.OutSMSList.Select(s => s.Id));
            // After this update the stored state is the string "true".
            Assert.Equal(1, db.UpdateOutSMSState(failed));
            Assert.Equal("true", db.SyncOutSMSToView().Single(s => s.Id == failed).State);

            // A new view model starts on page 1; emptying the last of two pages steps back to 1.
            for (int i = 0; i < 9; i++) db.SaveOutSMSInfo(port, "2003", "page", "Failed");
            outbox.DoSearchSMS(null);
            outbox.DoOpenNextPage(null);
            outbox = new OutBoxViewModel();
            Assert.Equal(1, OutBoxViewModel.currentPageNo);
            outbox.DoOpenLastPage(null);
            outbox.IsAllDevicesSelected = true;
            // The last page holds one row; emptying it should step back to page 1.
            outbox.DoDeleteSMS(null);
            Assert.Equal(1, OutBoxViewModel.currentPageNo);
        }

        [Fact]
        public void ATypedMidnightOnThePickedDateStillMovesTheRange()
        {
            // A DatePicker gives the date at 00:00:00, the same value a typed 00:00:00 gives.
            OutBoxViewModel outbox = new OutBoxViewModel();
            // Setting 10:00 and then 00:00 checks that a midnight time still updates the static
            // StartDateTime.
            outbox.StartDate = DateTime.Today;
            outbox.StartTime = DateTime.Today.AddHours(10);
            outbox.StartTime = DateTime.Today;
            Assert.Equal(DateTime.Today, OutBoxViewModel.StartDateTime);

            InBoxViewModel inbox = new InBoxViewModel();
            inbox.EndDate = DateTime.Today;
            inbox.EndTime = DateTime.Today;
            Assert.Equal(DateTime.Today, InBoxViewModel.EndDateTime);
            // This leaves the static end at 23:59:59 today, so later searches in this process
            // still include rows saved today.
            inbox.EndTime = DateTime.Today.AddDays(1).AddSeconds(-1);
        }
    }
}
