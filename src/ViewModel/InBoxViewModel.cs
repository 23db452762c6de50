/*
 * Backs an SMS inbox page in a WPF view. It holds filter values, one page of inbox messages and
 * paging state, and exposes commands that query LocalDataAccess, delete selected messages, reply
 * through a dialog and export to an Excel file. The date, time, port and state filters are
 * mirrored into static fields, and every query passes those statics together with the search text
 * of the static smsSearchModel. Each page query returns the rows for one page and writes the total
 * page and row counts through out parameters into totalPageNo and totalNo. The paging commands
 * then read those totals to bound navigation and to refresh the "current/total" text in
 * changePagemodel.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using BrineRex.Common;
using BrineRex.Model;
using BrineRex.DataAccess;
using BrineRex.View;


namespace BrineRex.ViewModel
{
    public class InBoxViewModel : NotifyBase
    {
        /// <summary>
        /// Replaced on each construction. PageSize holds the "current/total" text, GotoPage the
        /// page number the user typed, and TotalNo the row count.
        /// </summary>
        public static ChangePageModel changePagemodel { get; set; }
        public InboxSMSModel inboxSMSModel { get; set; }
        public static ContactSearchModel smsSearchModel { get; set; }
        /// <summary>
        /// Holds only the rows of the current page. The setter raises a notice only when a
        /// different collection instance is assigned, so every query replaces the whole collection.
        /// </summary>
        ObservableCollection<InboxSMSModel> _InSMSList;
        public ObservableCollection<InboxSMSModel> InSMSList
        {
            get { return _InSMSList; }
            set
            {
                if (_InSMSList != value)
                {
                    _InSMSList = value;
                    DoNotify("InSMSList");
                }
            }
        }

        /// <summary>
        /// Combined date-plus-time filter bounds sent to every query. The four setters below
        /// rebuild them from the date part of StartDate/EndDate and the clock part of
        /// StartTime/EndTime.
        /// </summary>
        public static DateTime StartDateTime = default(DateTime);
        public static DateTime EndDateTime = default(DateTime);

        DateTime _StartDateTime;
        public DateTime StartDate
        {
            get
            {
                return _StartDateTime;
            }
            set
            {
                if (_StartDateTime == value)
                    return;

                _StartDateTime = value;
                // Takes year, month and day from the date value and hour, minute and second from
                // the time value. For example, day D with a time of 08:30:00 yields D at 08:30:00;
                // the date part of StartTime is ignored.
                StartDateTime = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, StartTime.Hour, StartTime.Minute, StartTime.Second);
                DoNotify("StartDate");
            }
        }

        DateTime _EndDateTime;
        public DateTime EndDate
        {
            get
            {
                return _EndDateTime;
            }
            set
            {
                if (_EndDateTime == value)
                    return;

                _EndDateTime = value;
                EndDateTime = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, EndTime.Hour, EndTime.Minute, EndTime.Second);
                DoNotify("EndDate");
            }
        }
        DateTime _StartTime;
        public DateTime StartTime
        {
            get
            {
                return _StartTime;
            }
            set
            {
                if (value == _StartTime)
                    return;

                _StartTime = value;
                // Uses the same combination as StartDate, so changing either picker keeps
                // StartDateTime in step with both.
                StartDateTime = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, StartTime.Hour, StartTime.Minute, StartTime.Second);
                DoNotify("StartTime");
            }
        }
        DateTime _EndTime;
        public DateTime EndTime
        {
            get
            {
                return _EndTime;
            }
            set
            {
                if (value == _EndTime)
                    return;

                _EndTime = value;
                EndDateTime = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, EndTime.Hour, EndTime.Minute, EndTime.Second);
                DoNotify("EndTime");
            }
        }

        /// <summary>
        /// Static state filter derived from ChipIsChecked and passed as the last argument of every
        /// query.
        /// </summary>
        public static string State;
        bool _ChipIsChecked;
        public bool ChipIsChecked
        {
            get
            {
                return _ChipIsChecked;
            }
            set
            {
                if (_ChipIsChecked == value)
                    return;

                _ChipIsChecked = value;

                // These exact strings go to the data layer: checked sends the literal "false" and
                // unchecked sends an empty string.
                if (_ChipIsChecked)
                    State = "false";
                else
                    State = string.Empty;
                DoNotify("ChipIsChecked");
            }
        }

        public static string SMSPort;
        private string _Port;
        public string Port
        {
            get { return _Port; }
            set
            {
                if (_Port == value)
                    return;

                _Port = value;
                // Mirrored into the static SMSPort that every query reads; it stays null until
                // Port is first set.
                SMSPort = value;
                DoNotify("Port");
            }
        }

        public bool? IsAllDevicesSelected
        {
            get
            {
                // Collects the distinct IsSelected values on the page. If all rows agree, that
                // single value is returned; mixed rows, or an empty page with no values, give
                // null.
                var selections = InSMSList.Select(item => item.IsSelected).Distinct().ToList();
                return selections.Count == 1 ? selections.Single() : default(bool?);
            }
            set
            {
                // A null from the UI is ignored, so only an explicit true or false rewrites the
                // rows.
                if (value.HasValue)
                {
                    SelectAll(value.Value, InSMSList);
                    DoNotify("IsAllDevicesSelected");
                }
            }
        }

        /// <summary>
        /// Sets the flag on each row in place; because the collection is not replaced, InSMSList
        /// raises no notice.
        /// </summary>
        static void SelectAll(bool select, IEnumerable<InboxSMSModel> smss)
        {
            foreach (InboxSMSModel sms in smss)
            {
                sms.IsSelected = select;
            }
        }

        public CommandBase DeleteSMSCommand { get; set; }
        public CommandBase OpenExportSMSWindowCommand { get; set; }
        public CommandBase SearchSMSCommand { get; set; }
        public CommandBase FirstPageCommand { get; set; }
        public CommandBase PreviousPageCommand { get; set; }
        public CommandBase NextPageCommand { get; set; }
        public CommandBase LastPageCommand { get; set; }
        public CommandBase GotoPageCommand { get; set; }
        public CommandBase ReplySMSCommand { get; set; }
        /// <summary>
        /// Static flag that becomes true at the end of the first constructor run and stays true
        /// afterwards.
        /// </summary>
        public static bool IsInitialized = false;
        /// <summary>
        /// Total matching rows across all pages, written by each query's out parameter.
        /// </summary>
        public int totalNo = 0;
        /// <summary>
        /// Shared paging state. Every query overwrites totalPageNo, and it bounds the next,
        /// previous and goto commands.
        /// </summary>
        public static int totalPageNo = 1;
        public static int currentPageNo = 1;
        public InBoxViewModel()
        {
            // The backing field already holds false, so this setter returns early and State is
            // left untouched. State and SMSPort therefore keep any value from an earlier instance,
            // or stay null.
            ChipIsChecked = false;
            // Order matters here. The dates are set while the time fields still hold their default
            // midnight, and then the time setters rebuild StartDateTime as today 00:00:00 and
            // EndDateTime as today 23:59:59.
            StartDate = DateTime.Now;
            EndDate = DateTime.Now;
            StartTime = DateTime.Parse("01/01/1900 00:00:00"); //Assign value for the initialization. so it gets all
            EndTime = DateTime.Parse("01/01/1900 23:59:59"); //Assign value for the initialization. so it gets all

            smsSearchModel = new ContactSearchModel();
            currentPageNo = 1;
            InSMSList = LocalDataAccess.GetInstance().SearchInSMSInfoToView(currentPageNo, out totalPageNo, out totalNo, smsSearchModel.SearchText, StartDateTime, EndDateTime, SMSPort, State);

            changePagemodel = new ChangePageModel();
            // The page text starts at "1/total", for example "1/4" when the query reports four
            // pages.
            changePagemodel.PageSize = "1" + "/" + totalPageNo.ToString();
            changePagemodel.GotoPage = "1";
            changePagemodel.TotalNo = totalNo.ToString();
            // Every command can always execute; bounds are checked inside the handlers instead.
            DeleteSMSCommand = new CommandBase();
            DeleteSMSCommand.DoExecute = DoDeleteSMS;
            DeleteSMSCommand.DoCanExecute = o => true;
            OpenExportSMSWindowCommand = new CommandBase();
            OpenExportSMSWindowCommand.DoExecute = DoExportSMS;
            OpenExportSMSWindowCommand.DoCanExecute = o => true;
            SearchSMSCommand = new CommandBase();
            SearchSMSCommand.DoExecute = DoSearchSMS;
            SearchSMSCommand.DoCanExecute = o => true;

            FirstPageCommand = new CommandBase();
            FirstPageCommand.DoExecute = DoOpenFirstPage;
            FirstPageCommand.DoCanExecute = o => true;
            PreviousPageCommand = new CommandBase();
            PreviousPageCommand.DoExecute = DoOpenPreviousPage;
            PreviousPageCommand.DoCanExecute = o => true;
            NextPageCommand = new CommandBase();
            NextPageCommand.DoExecute = DoOpenNextPage;
            NextPageCommand.DoCanExecute = o => true;
            LastPageCommand = new CommandBase();
            LastPageCommand.DoExecute = DoOpenLastPage;
            LastPageCommand.DoCanExecute = o => true;
            GotoPageCommand = new CommandBase();
            GotoPageCommand.DoExecute = DoOpenGotoPage;
            GotoPageCommand.DoCanExecute = o => true;
            ReplySMSCommand = new CommandBase();
            ReplySMSCommand.DoExecute = DoReplySMS;
            ReplySMSCommand.DoCanExecute = o => true;

            //Finally set the IsInitialized flag to true
            IsInitialized = true;
        }
        
        public async void DoReplySMS(object o)
        {
            // The command parameter is cast to the clicked Button, whose Tag carries the message
            // id. The reply view opens in the dialog host named RootDialog and is awaited without
            // blocking the UI.
            var btn = (Button)o;
            if (btn != null)
            {
                int smsID = Convert.ToInt32(btn.Tag);
                var view = new ReplySMSView(smsID);
                //show the dialog 
                var result = await DialogHost.Show(view, "RootDialog");
            }
        }

        public void DoDeleteSMS(object o)
        {
            // A true header state means every row on the page is selected, so all their ids are
            // deleted and one page is assumed to disappear. The current page steps back if it now
            // lies past the last page, but never below 1; for example, page 5 of 5 becomes page 4
            // of 4.
            if (IsAllDevicesSelected == true)
            {

                totalPageNo--;
                if (currentPageNo > totalPageNo && currentPageNo > 1) currentPageNo--;
                string idArray = "(";

                // Walks the rows from last to first and adds a comma after each id except the one
                // at index 0, which closes the list. Rows with ids 3, 5 and 8 give "(8,5,3)".
                for (int i = InSMSList.Count - 1; i >= 0; i--)
                {
                    if (i != 0)
                    {
                        idArray += InSMSList[i].Id.ToString();
                        idArray += ",";
                    }
                    else
                    {
                        idArray += InSMSList[i].Id.ToString();
                        idArray += ")";
                    }


                }

                LocalDataAccess.GetInstance().DeleteSomeSelectedSMSInfo(idArray);



            }
            else
            {
                string string_id = "(";
                // Only selected rows are added, each followed by a comma. For example, selected
                // ids 3 and 8 give "(8,3," before trimming.
                for (int i = InSMSList.Count - 1; i >= 0; i--)
                {
                    if (InSMSList[i].IsSelected)
                    {
                        string_id += InSMSList[i].Id.ToString();
                        string_id += ",";
                    }
                }

                string id = string_id;
                // Swaps the trailing comma for the closing parenthesis. With nothing selected the
                // string is just "(", which has no comma and is caught below.
                if (string_id[string_id.Length - 1] == ',')
                {
                    id = string_id.Substring(0, string_id.Length - 1) + ")";
                }

                // When nothing is selected, the method returns without calling the data layer.
                if (id == "(") return;

                LocalDataAccess.GetInstance().DeleteSomeSelectedSMSInfo(id);
            }


        }

        /// <summary>
        /// Writes every row returned by SyncSMSInfoToView, not just the current page, to an .xlsx
        /// file chosen in a save dialog.
        /// </summary>
        public void DoExportSMS(object o)
        {
            //Open the SAVE Dialog
            Microsoft.Win32.SaveFileDialog saveFileDialog1 = new Microsoft.Win32.SaveFileDialog();

            saveFileDialog1.Title = "Only Support Export SMS";
            saveFileDialog1.Filter = "Excel Document (*.xlsx)|*.xlsx";

            // The default file name is "InBox" followed by the local time formatted as
            // yyyyMMddHHmmss.
            string fileName = "InBox" + DateTime.Now.ToString("yyyyMMddHHmmss");

            saveFileDialog1.FileName = fileName;

            bool? result = saveFileDialog1.ShowDialog();

            if (result == true)
            {
                string fileNamePath = System.IO.Path.GetFullPath(saveFileDialog1.FileName);
                // This local shadows the InSMSList property, so the export leaves the page shown
                // in the view untouched.
                ObservableCollection<InboxSMSModel> InSMSList = new ObservableCollection<InboxSMSModel>();

                try
                {

                    InSMSList = LocalDataAccess.GetInstance().SyncSMSInfoToView();

                    int exportRowNo = 0;
                    // Writes a header in row 1 and one message per row from row 2; exportRowNo
                    // counts the data rows for the success message.
                    using (var workbook = new ClosedXML.Excel.XLWorkbook())
                    {
                        var worksheet = workbook.Worksheets.Add("sheet1");
                        worksheet.Cell(1, 1).Value = "Port";
                        worksheet.Cell(1, 2).Value = "State";
                        worksheet.Cell(1, 3).Value = "Sender";
                        worksheet.Cell(1, 4).Value = "Content";
                        worksheet.Cell(1, 5).Value = "Receive Time";

                        int i = 2;
                        foreach (var sms in InSMSList)
                        {
                            worksheet.Cell(i, 1).Value = sms.Port;
                            worksheet.Cell(i, 2).Value = sms.State;
                            worksheet.Cell(i, 3).Value = sms.Sender;
                            worksheet.Cell(i, 4).Value = sms.Content;
                            worksheet.Cell(i, 5).Value = sms.ReceiveDate;
                            i++;
                            exportRowNo++;
                        }

                        //Save the file
                        workbook.SaveAs(fileNamePath);
                    }
                    string message = "Export " + exportRowNo.ToString() + " rows successfully!";
                    new View.MessageBoxWindow(message).Show();
                }
                catch (Exception ex)
                {
                    // Any failure while loading, writing or saving shows the full exception text
                    // instead of the success message.
                    new View.MessageBoxWindow(ex.ToString()).Show();
                }

            }



        }
        /// <summary>
        /// Applies the current filters starting from page 1. Unlike the paging commands, it also
        /// refreshes TotalNo.
        /// </summary>
        public void DoSearchSMS(object o)
        {
            InSMSList = LocalDataAccess.GetInstance().SearchInSMSInfoToView(1, out totalPageNo, out totalNo, smsSearchModel.SearchText, StartDateTime, EndDateTime, SMSPort, State);
            currentPageNo = 1;
            changePagemodel.TotalNo = totalNo.ToString();
            changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
        }
        /// <summary>
        /// Reloads page 1 with the current filters and leaves TotalNo as it was.
        /// </summary>
        public void DoOpenFirstPage(object o)
        {
            InSMSList = LocalDataAccess.GetInstance().SearchInSMSInfoToView(1, out totalPageNo, out totalNo, smsSearchModel.SearchText, StartDateTime, EndDateTime, SMSPort, State);
            currentPageNo = 1;
            changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
        }
        public void DoOpenPreviousPage(object o)
        {
            // On page 1 the command does nothing.
            if (currentPageNo <= 1)
            {
                ;
            }
            else
            {
                // Queries the previous page before decrementing, so from page 3 of 5 it loads page
                // 2 and shows "2/5".
                InSMSList = LocalDataAccess.GetInstance().SearchInSMSInfoToView(currentPageNo - 1, out totalPageNo, out totalNo, smsSearchModel.SearchText, StartDateTime, EndDateTime, SMSPort, State);
                currentPageNo--;
                changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
            }

        }
        public void DoOpenNextPage(object o)
        {

            // Stops at the last page known from the previous query. From page 2 of 5, a click
            // loads page 3 and shows "3/5".
            if (currentPageNo >= totalPageNo)
            {
                ;
            }
            else
            {
                InSMSList = LocalDataAccess.GetInstance().SearchInSMSInfoToView(currentPageNo + 1, out totalPageNo, out totalNo, smsSearchModel.SearchText, StartDateTime, EndDateTime, SMSPort, State);
                currentPageNo++;
                changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
            }
        }
        public void DoOpenLastPage(object o)
        {
            // The last page number comes from the previous query's total.
            currentPageNo = totalPageNo;
            // The query may report a new totalPageNo, which is displayed but not used to adjust
            // currentPageNo.
            InSMSList = LocalDataAccess.GetInstance().SearchInSMSInfoToView(currentPageNo, out totalPageNo, out totalNo, smsSearchModel.SearchText, StartDateTime, EndDateTime, SMSPort, State);
            changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
        }
        public void DoOpenGotoPage(object o)
        {

            if (!string.IsNullOrEmpty(changePagemodel.GotoPage))
            {
                int page = 0;
                // TryParse leaves page at 0 for text that is not a number, so "abc" fails the
                // range check just like "0". With five pages, "7" is also ignored and the list
                // stays unchanged.
                int.TryParse(changePagemodel.GotoPage, out page);

                if (page > 0 && page <= totalPageNo)
                {
                    currentPageNo = page;
                    InSMSList = LocalDataAccess.GetInstance().SearchInSMSInfoToView(currentPageNo, out totalPageNo, out totalNo, smsSearchModel.SearchText, StartDateTime, EndDateTime, SMSPort, State);
                    changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
                }
            }
        }
    }
}
