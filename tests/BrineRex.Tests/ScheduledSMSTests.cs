/*
 * Tests scheduled SMS against the shared database and the static Quartz scheduler in
 * MainViewModel. Schedule saves a row and then registers a job named by that row's id in the
 * "SMSTask" group. The first test waits on a GatewayPeer for the printed lines of each send, then
 * reads the outbox. The second test deletes through ScheduleSMSViewModel and checks that both the
 * row and the job with that id are gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Quartz;
using Quartz.Impl.Matchers;
using BrineRex.DataAccess;
using BrineRex.ViewModel;
using Xunit;

namespace BrineRex.Tests
{
    [Collection("Database")]
    public class ScheduledSMSTests
    {
        /// <summary>
        /// Saves a scheduled row and schedules its job as AddScheduledSMSViewModel.DoSaveScheduledSMS
        /// does (that method ends by closing the WPF dialog, which does not load here).
        /// </summary>
        private static int Schedule(string numbers, DateTime at)
        {
            (int count, int id) = LocalDataAccess.GetInstance().SaveScheduledSMSInfo("3-1", numbers, "later", "3", "2", at);
            // The job's identity is the row id in the "SMSTask" group. The delete test looks the
            // job up by that name.
            IJobDetail job = JobBuilder.Create<ScheduledSMSSender>()
                .SetJobData(new JobDataMap
                {
                    new KeyValuePair<string,object>("sendRate",2),
                    new KeyValuePair<string,object>("originalContent","later"),
                    new KeyValuePair<string,object>("content","later"),
                    new KeyValuePair<string,object>("span","1"),
                    new KeyValuePair<string,object>("countryCode","+44"),
                    new KeyValuePair<string,object>("hexString","%6C%61%74%65%72"),
                    new KeyValuePair<string,object>("phoneNumberList",numbers),
                    new KeyValuePair<string,object>("deviceId",3),
                    new KeyValuePair<string,object>("deviceAndPort","3-1")
                })
                .WithIdentity(id.ToString(), "SMSTask").Build();
            // Wait blocks until the job is registered, so the trigger exists before the test
            // starts reading the peer.
            MainViewModel.scheduler.ScheduleJob(job, TriggerBuilder.Create().StartAt(at).Build()).Wait();
            return id;
        }

        [Fact]
        public void TheJobSendsToEachNumberAtItsTimeSpacedByTheRate()
        {
            using (var peer = new GatewayPeer())
            {
                peer.LoggedInClient(3);
                Schedule("6001,6002", DateTime.Now.AddSeconds(1));
                // Before the trigger time, Printed(1, 0) is expected to be empty.
                Assert.Empty(peer.Printed(1, 0));
                Assert.Single(peer.Printed(1));
                DateTime first = DateTime.Now;
                Assert.Equal(new[] { "1, +446001, later", "1, +446002, later" }, peer.Printed(2));
                // With sendRate set to 2, the second number must follow the first by more than 1.5
                // seconds.
                Assert.True((DateTime.Now - first).TotalSeconds > 1.5);
            }
            // Each sent number is stored in the outbox with the "+44" country code prefixed.
            var outbox = LocalDataAccess.GetInstance().SyncOutSMSToView().Where(row => row.Content == "later");
            Assert.Equal(new[] { "+446001", "+446002" }, outbox.Select(row => row.Sender).OrderBy(s => s));
        }

        [Fact]
        public void DeleteRemovesTheSelectedRowAndItsJob()
        {
            int id = Schedule("6003", DateTime.Now.AddHours(1));
            var viewModel = new ScheduleSMSViewModel();
            // The new row is the newest, so the test looks for it on the last page.
            viewModel.DoOpenLastPage(null);
            viewModel.ScheduledSMSList.Single(row => row.Id == id).IsSelected = true;

            viewModel.DoDeleteScheduledSMS(null);

            // Waits before reading the scheduler's job keys, so the job removal has time to
            // finish.
            Thread.Sleep(500);
            var keys = MainViewModel.scheduler.GetJobKeys(GroupMatcher<JobKey>.GroupEquals("SMSTask")).Result;
            Assert.DoesNotContain(keys, key => key.Name == id.ToString());
            Assert.DoesNotContain(LocalDataAccess.GetInstance().SyncScheduledSMSToViewByPage(1, out _, out _), row => row.Id == id);

            // With ten more rows there are two pages at least; emptying the last steps back one.
            int[] ids = Enumerable.Range(0, 10).Select(i => LocalDataAccess.GetInstance().SaveScheduledSMSInfo("3-1", "6004", "later", "3", "2", DateTime.Now.AddHours(1)).Item2).ToArray();
            viewModel.DoOpenFirstPage(null);
            viewModel.DoOpenLastPage(null);
            // The page number is read after moving to the last page. It is the baseline for the
            // step back after the delete.
            int last = ScheduleSMSViewModel.currentPageNo;
            viewModel.IsAllDevicesSelected = true;
            viewModel.DoDeleteScheduledSMS(null);
            Assert.Equal(last - 1, ScheduleSMSViewModel.currentPageNo);
            // Removes the padding rows that are left. Ids already deleted by the page delete are
            // included.
            LocalDataAccess.GetInstance().DeleteSomeSelectedScheduledSMSInfo("(" + string.Join(",", ids) + ")");
        }
    }
}
