/*
 * Backs a paged list of scheduled SMS records with a date and time filter, bulk selection,
 * deletion, and an add dialog. Each page load asks LocalDataAccess for one page, which replaces
 * ScheduledSMSList and refreshes the static totalPageNo and the instance totalNo through out
 * parameters. The page counters, the combined filter range and changePagemodel are static, so
 * every instance of this view model reads and writes the same values. Deletion removes the
 * matching Quartz jobs from MainViewModel.scheduler and then deletes the stored rows through one
 * parenthesised id list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MaterialDesignThemes.Wpf;
using Quartz;
using Quartz.Impl.Matchers;
using BrineRex.Common;
using BrineRex.DataAccess;
using BrineRex.Model;
using BrineRex.View;

namespace BrineRex.ViewModel
{
    public class ScheduleSMSViewModel : NotifyBase
    {
        private DateTime _StartDateTime;
        private DateTime _EndDateTime;
        private DateTime _StartTime;
        private DateTime _EndTime;
        private ObservableCollection<ScheduledSMSModel> _ScheduledSMSList;

        public static int totalPageNo = 1;
        public static int currentPageNo = 1;

        /// <summary>
        /// Holds the date part of StartDate joined with the time of day of StartTime, and is
        /// rebuilt whenever either one changes. EndDateTime is built the same way from EndDate and
        /// EndTime.
        /// </summary>
        public static DateTime StartDateTime = new DateTime();
        public static DateTime EndDateTime = new DateTime();

        public static ChangePageModel changePagemodel { get; set; }

        public DateTime StartDate
        {
            get { return _StartDateTime; }
            set
            {
                if (_StartDateTime == value) return;
                _StartDateTime = value;
                // StartTime may still be its default here, for example during construction before
                // StartTime is set, so the time part is midnight until StartTime is assigned.
                StartDateTime = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, StartTime.Hour, StartTime.Minute, StartTime.Second);
                DoNotify("StartDate");
            }
        }

        public DateTime EndDate
        {
            get { return _EndDateTime; }
            set
            {
                if (_EndDateTime == value) return;
                _EndDateTime = value;
                EndDateTime = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, EndTime.Hour, EndTime.Minute, EndTime.Second);
                DoNotify("EndDate");
            }
        }

        public DateTime StartTime
        {
            get { return _StartTime; }
            set
            {
                if (value == _StartTime) return;
                _StartTime = value;
                StartDateTime = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, StartTime.Hour, StartTime.Minute, StartTime.Second);
                DoNotify("StartTime");
            }
        }

        public DateTime EndTime
        {
            get { return _EndTime; }
            set
            {
                if (value == _EndTime) return;
                _EndTime = value;
                EndDateTime = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, EndTime.Hour, EndTime.Minute, EndTime.Second);
                DoNotify("EndTime");
            }
        }

        public bool? IsAllDevicesSelected
        {
            get
            {
                // Reduces the selection flags to their distinct values, so a list that is all true
                // or all false gives a single value.
                var isAllSelectedValues = ScheduledSMSList.Select(item => item.IsSelected).Distinct().ToList();
                // Returns true or false when every row agrees and null when the rows are mixed. An
                // empty list also yields null, because Distinct returns no values.
                return isAllSelectedValues.Count == 1 ? isAllSelectedValues.Single() : (bool?)null;
            }
            set
            {
                // A null value, the mixed state, is ignored so that the tri-state check box cannot
                // clear or set rows.
                if (value != null)
                {
                    SelectAll(value.Value, ScheduledSMSList);
                    DoNotify("IsAllDevicesSelected");
                }
            }
        }

        public ObservableCollection<ScheduledSMSModel> ScheduledSMSList
        {
            get { return _ScheduledSMSList; }
            set
            {
                if (_ScheduledSMSList == value) return;
                _ScheduledSMSList = value;
                DoNotify("ScheduledSMSList");
            }
        }

        public CommandBase OpenAddScheduledSMSCommand { get; set; }
        public CommandBase DeleteScheduledSMSCommand { get; set; }

        public CommandBase FirstPageCommand { get; set; }
        public CommandBase PreviousPageCommand { get; set; }
        public CommandBase NextPageCommand { get; set; }
        public CommandBase LastPageCommand { get; set; }
        public CommandBase GotoPageCommand { get; set; }

        /// <summary>
        /// Row count reported by the most recent page load, which the add command checks against
        /// its limit.
        /// </summary>
        public int totalNo = 0;

        public ScheduleSMSViewModel()
        {
            StartDate = DateTime.Now;
            EndDate = DateTime.Now;
            // Only the time of day of these parsed values is used, so the filter covers the whole
            // day from 00:00:00 to 23:59:59.
            StartTime = DateTime.Parse("01/01/1900 00:00:00");
            EndTime = DateTime.Parse("01/01/1900 23:59:59");

            ScheduledSMSList = new ObservableCollection<ScheduledSMSModel>();
            currentPageNo = 1;
            // Loads page 1 and fills totalPageNo and totalNo before changePagemodel is built from
            // them.
            ScheduledSMSList = LocalDataAccess.GetInstance().SyncScheduledSMSToViewByPage(1, out totalPageNo, out totalNo);

            changePagemodel = new ChangePageModel()
            {
                PageSize = "1/" + totalPageNo.ToString(),
                GotoPage = "1",
                TotalNo = totalNo.ToString()
            };

            OpenAddScheduledSMSCommand = new CommandBase();
            OpenAddScheduledSMSCommand.DoExecute = this.DoOpenAddScheduledWindow;
            OpenAddScheduledSMSCommand.DoCanExecute = (o) => { return true; };

            DeleteScheduledSMSCommand = new CommandBase();
            DeleteScheduledSMSCommand.DoExecute = this.DoDeleteScheduledSMS;
            DeleteScheduledSMSCommand.DoCanExecute = (o) => { return true; };

            FirstPageCommand = new CommandBase();
            FirstPageCommand.DoExecute = this.DoOpenFirstPage;
            FirstPageCommand.DoCanExecute = (o) => { return true; };

            PreviousPageCommand = new CommandBase();
            PreviousPageCommand.DoExecute = this.DoOpenPreviousPage;
            PreviousPageCommand.DoCanExecute = (o) => { return true; };

            NextPageCommand = new CommandBase();
            NextPageCommand.DoExecute = this.DoOpenNextPage;
            NextPageCommand.DoCanExecute = (o) => { return true; };

            LastPageCommand = new CommandBase();
            LastPageCommand.DoExecute = this.DoOpenLastPage;
            LastPageCommand.DoCanExecute = (o) => { return true; };

            GotoPageCommand = new CommandBase();
            GotoPageCommand.DoExecute = this.DoOpenGotoPage;
            GotoPageCommand.DoCanExecute = (o) => { return true; };
        }

        /// <summary>
        /// Sets every row's flag, which is how the header check box selects or clears the whole
        /// visible page.
        /// </summary>
        private static void SelectAll(bool select, IEnumerable<ScheduledSMSModel> scsms)
        {
            foreach (var c in scsms) { c.IsSelected = select; }
        }

        /// <summary>
        /// Open the Schedule SMS window to add schedule tasks.
        /// </summary>
        /// <param name="o">Current object.</param>
        public async void DoOpenAddScheduledWindow(object o)
        {
            // The limit uses totalNo from the last page load, so records added since then are not
            // counted until the list is reloaded.
            if (totalNo >= 50)
            {
                var msg = "Maximimum is 50 Scheduled SMS!";
                var m = new MessageBoxWindow(msg);
                m.Show();
                return;
            }
            var view = new AddScheduledSMSView();
            // Shows the add view in the dialog host named RootDialog, and the result of the dialog
            // is not used here.
            var messageBoxResult = await DialogHost.Show(view, "RootDialog");
        }

        public async void DoDeleteScheduledSMS(object o)
        {
            // Fetches every job key in the SMSTask group, and the loops below read it through
            // Result, which blocks until the query finishes.
            var jobkeys = MainViewModel.scheduler.GetJobKeys(GroupMatcher<JobKey>.GroupEquals("SMSTask"));

            // Only the all-selected state takes this branch; null (mixed or empty) and false both
            // go to the per-row branch.
            if (IsAllDevicesSelected == true)
            {
                // Removing a full page assumes one page less, and the current page steps back when
                // it would fall past the new last page, but never below page 1.
                totalPageNo--;
                if (currentPageNo > totalPageNo && currentPageNo > 1) currentPageNo--;
                string idList = "(";
                // Walks the list from the end, so ids [4, 7] give "(7,4)": every id except index 0
                // is followed by a comma, and index 0 closes the bracket.
                for (int i = ScheduledSMSList.Count - 1; i >= 0; i--)
                {
                    if (i != 0)
                    {
                        idList =  idList + ScheduledSMSList[i].Id;                    
                        idList += ",";
                    }
                    else
                    {
                        idList = idList + ScheduledSMSList[i].Id;                        
                        idList += ")";
                    }
                    // A job is removed only when its name equals the row id as text.
                    foreach (JobKey jobkey in jobkeys.Result)
                    {
                        if (jobkey.Name == ScheduledSMSList[i].Id.ToString())
                            await MainViewModel.scheduler.DeleteJob(jobkey);
                    }
                }
                LocalDataAccess.GetInstance().DeleteSomeSelectedScheduledSMSInfo(idList);
            }
            else
            {
                string idList = "(";
                for (int i = ScheduledSMSList.Count - 1; i >= 0; i--)
                {
                    // Only checked rows are added, and each one gets a trailing comma.
                    if (ScheduledSMSList[i].IsSelected == true)
                    {
                        idList = idList + ScheduledSMSList[i].Id;
                        idList += ",";
                        foreach (JobKey jobkey in jobkeys.Result)
                        {
                            if (jobkey.Name == ScheduledSMSList[i].Id.ToString())
                                await MainViewModel.scheduler.DeleteJob(jobkey);
                        }
                    }
                }

                string tmp = idList;
                // Replaces the final comma with a closing bracket, so "(7,4," becomes "(7,4)".
                // With no checked rows the text stays "(" and is unchanged here.
                if (idList[idList.Length - 1] == ',')
                {
                    tmp = idList.Substring(0, idList.Length - 1) + ")";
                }

                // No checked rows means there is nothing to delete, so the database call is
                // skipped.
                if (tmp == "(")
                    return;
                LocalDataAccess.GetInstance().DeleteSomeSelectedScheduledSMSInfo(tmp);
            }           
        }

        public void DoOpenFirstPage(object o)
        {
            // Reloading also refreshes totalPageNo and totalNo, so the indicator reflects the
            // current stored count.
            ScheduledSMSList = LocalDataAccess.GetInstance().SyncScheduledSMSToViewByPage(1, out totalPageNo, out totalNo);
            currentPageNo = 1;
            changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
        }

        public void DoOpenPreviousPage(object o)
        {
            // At page 1 nothing happens; otherwise the previous page is fetched first and the
            // counter is then moved to match.
            if (currentPageNo > 1)
            {
                ScheduledSMSList = LocalDataAccess.GetInstance().SyncScheduledSMSToViewByPage(currentPageNo - 1, out totalPageNo, out totalNo);
                currentPageNo--;
                changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
            }
        }

        public void DoOpenNextPage(object o)
        {
            // The bound uses totalPageNo from the previous load, and the load that follows then
            // replaces it with a fresh value.
            if (currentPageNo < totalPageNo)
            {
                ScheduledSMSList = LocalDataAccess.GetInstance().SyncScheduledSMSToViewByPage(currentPageNo + 1, out totalPageNo, out totalNo);
                currentPageNo++;
                changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
            }
        }

        public void DoOpenLastPage(object o)
        {
            // The target page is taken from the totalPageNo in memory before the reload.
            currentPageNo = totalPageNo;
            ScheduledSMSList = LocalDataAccess.GetInstance().SyncScheduledSMSToViewByPage(totalPageNo, out totalPageNo, out totalNo);
            // The indicator shows the new total, which can differ from the page number just loaded
            // if the stored count has changed.
            changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
        }

        public void DoOpenGotoPage(object o)
        {
            if (string.IsNullOrEmpty(changePagemodel.GotoPage) == false)
            {
                int gotoNo = 0;
                // Text that does not parse leaves gotoNo at 0, and the range check below then
                // rejects it.
                int.TryParse(changePagemodel.GotoPage, out gotoNo);
                // Accepts only pages from 1 through the last known totalPageNo, so "5" with 3
                // pages does nothing.
                if (gotoNo > 0 && gotoNo <= totalPageNo)
                {
                    currentPageNo = gotoNo;
                    // The counter is set before the load, and the indicator shows the page that
                    // was requested.
                    ScheduledSMSList = LocalDataAccess.GetInstance().SyncScheduledSMSToViewByPage(gotoNo, out totalPageNo, out totalNo);
                    changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
                }
            }
        }
    }
}
