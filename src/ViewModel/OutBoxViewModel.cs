/*
 * Backs the outbox grid of sent SMS records. It loads one page at a time from LocalDataAccess
 * using the current search text, date-time range, port and state. It also deletes checked rows,
 * searches, pages through results and exports every outbox record to an Excel file. The date and
 * time pickers are bound separately, and each setter recombines them into the static StartDateTime
 * and EndDateTime that every query reads. Each page query returns the rows and, through out
 * parameters, refreshes totalPageNo and totalNo; the page label in changePagemodel is then rebuilt
 * from currentPageNo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

using ClosedXML.Excel;

using BrineRex.Common;
using BrineRex.DataAccess;
using BrineRex.Model;
using BrineRex.View;

using Microsoft.Win32;

namespace BrineRex.ViewModel
{
    /// <summary>
    /// OutBox窗口的MVVM：OutBoxViewModel
    /// </summary>
    public class OutBoxViewModel : NotifyBase
    {
        /// <summary>
        /// Options for the state filter; the constructor fills it with All, Failed and Successful,
        /// and the chosen one reaches the queries through SelectedState.
        /// </summary>
        public List<string> StateList;

        /// <summary>
        /// Paging and filter state are static, so every OutBoxViewModel instance shares them; a new
        /// instance starts again on page 1.
        /// </summary>
        public static int totalPageNo = 1;
        public static int currentPageNo = 1;

        /// <summary>
        /// Combined filter bounds passed to every page query. They are rebuilt from the date part
        /// of StartDate or EndDate and the time part of StartTime or EndTime whenever any of those
        /// four properties changes.
        /// </summary>
        public static DateTime StartDateTime = new DateTime();
        public static DateTime EndDateTime = new DateTime();

        /// <summary>
        /// Starts as All and is overwritten by the SelectedState setter. The queries in this class
        /// pass SelectedState itself, except the constructor, which passes the literal All.
        /// </summary>
        public static string SelectState = "All";

        private ObservableCollection<InboxSMSModel> _OutSMSList;

        private DateTime _StartDateTime;
        private DateTime _EndDateTime;

        private DateTime _StartTime;
        private DateTime _EndTime;

        private string _SelectedState;

        /// <summary>
        /// Holds the page label as current/total (e.g. 2/5), the total row count and the goto-page
        /// text bound to the pager. It is replaced by each new instance.
        /// </summary>
        public static ChangePageModel changePagemodel { get; set; }
        public InboxSMSModel inboxSMSModel { get; set; }

        /// <summary>
        /// Its SearchText feeds every query. A new one is created in each constructor, so earlier
        /// search text is not carried into a new instance.
        /// </summary>
        public static ContactSearchModel smsSearchModel { get; set; }

        public ObservableCollection<InboxSMSModel> OutSMSList
        {
            get { return _OutSMSList; }
            set
            {
                // Notification is raised only when a different collection is assigned, so each
                // reload rebinds the grid, while reassigning the same instance does nothing.
                if (_OutSMSList != value)
                {
                    _OutSMSList = value;
                    DoNotify("OutSMSList");
                }

            }
        }

        public DateTime StartDate
        {
            get { return _StartDateTime; }
            set
            {
                if (_StartDateTime == value) return;
                _StartDateTime = value;
                // Takes the day from StartDate and the clock from StartTime. For example,
                // StartDate today at 15:20 with StartTime 00:00:00 gives today at 00:00:00.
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
                // Uses the same combination as StartDate, so the result is correct no matter which
                // of the two pickers changes last.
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


        public string SelectedState
        {
            get { return _SelectedState; }
            set
            {
                if (value == _SelectedState) return;
                _SelectedState = value;
                // Mirrored into the static SelectState so the chosen value outlives this instance.
                SelectState = value;

                DoNotify("SelectedState");
            }
        }

        /// <summary>
        /// Port filter passed to every query. It is set through the Port setter and shared by all
        /// instances, so a port chosen earlier carries over to a new instance.
        /// </summary>
        public static string SMSPort;
        string _Port;
        public string Port
        {
            get { return _Port; }
            set
            {
                if (_Port == value) return;
                _Port = value;
                SMSPort = value;

                DoNotify("Port");
            }
        }

        /// <summary>
        /// RadioButton：是否全选
        /// </summary>
        public bool? IsAllDevicesSelected  // 可空类型（bool?）：值类型（true或false）和null
        {
            get
            {
                // Collects the distinct IsSelected values. A single value means all rows agree,
                // and that value is returned; mixed rows give two values and an empty list gives
                // none, and both cases return null. For example, [true, true] gives true and
                // [true, false] gives null.
                var isSelectedItems = OutSMSList.Select(item => item.IsSelected).Distinct().ToList();
                return isSelectedItems.Count == 1 ? isSelectedItems.Single() : (bool?) null;
            }
            set
            {
                // A null from a three-state checkbox is ignored, so only true or false reaches
                // SelectAll.
                if (!value.HasValue) return;
                SelectAll(value.Value, OutSMSList);
                DoNotify("IsAllDevicesSelected");
            }
        }


        // 循环设置CheckBox为选中或为不选中
        private static void SelectAll(bool select, IEnumerable<InboxSMSModel> smss)
        {
            foreach (var sms in smss)
            {
                sms.IsSelected = select;
            }
        }



        public CommandBase DeleteSMSCommand { get; set; }
        public CommandBase OpenExportSMSWindowCommand { get; set; }
        public CommandBase SearchSMSCommand { get; set; }

        ////分页按钮
        //分页Page
        public CommandBase FirstPageCommand { get; set; }
        public CommandBase PreviousPageCommand { get; set; }
        public CommandBase NextPageCommand { get; set; }
        public CommandBase LastPageCommand { get; set; }
        public CommandBase GotoPageCommand { get; set; }

        /// <summary>
        /// Total matching row count. Each query writes it through its out parameter, and it is
        /// shown as TotalNo.
        /// </summary>
        public int totalNo = 0;


        public OutBoxViewModel()
        {
            StateList = new List<string> { "All", "Failed", "Successful" };

            // Dates are set before times, so at this point StartTime is still default. The later
            // StartTime and EndTime assignments recompute the range to today 00:00:00 through
            // today 23:59:59.
            StartDate = DateTime.Now;
            EndDate = DateTime.Now;

            // Only the clock part of these parsed values is used when they are combined with the
            // dates.
            StartTime = DateTime.Parse("01/01/1900 00:00:00");
            EndTime = DateTime.Parse("01/01/1900 23:59:59");

            smsSearchModel = new ContactSearchModel();
            currentPageNo = 1;

            // Initial load of page 1 with state All. It fills totalPageNo and totalNo before the
            // page label is built from them.
            OutSMSList = LocalDataAccess.GetInstance().SearchOutSMSInfoToView(currentPageNo, out totalPageNo, out totalNo, smsSearchModel.SearchText, StartDateTime, EndDateTime, SMSPort, "All");
            changePagemodel = new ChangePageModel { PageSize = "1/" + totalPageNo.ToString(), GotoPage = "1", TotalNo = totalNo.ToString() };

            DeleteSMSCommand = new CommandBase();
            DeleteSMSCommand.DoExecute = new Action<object>(DoDeleteSMS);
            DeleteSMSCommand.DoCanExecute = delegate (object o) { return true; };

            OpenExportSMSWindowCommand = new CommandBase();
            OpenExportSMSWindowCommand.DoExecute = new Action<object>(DoExportSMS);
            OpenExportSMSWindowCommand.DoCanExecute = delegate (object o) { return true; };

            SearchSMSCommand = new CommandBase();
            SearchSMSCommand.DoExecute = new Action<object>(DoSearchSMS);
            SearchSMSCommand.DoCanExecute = delegate (object o) { return true; };

            ////分页按钮
            //分页Page
            FirstPageCommand = new CommandBase();
            FirstPageCommand.DoExecute = new Action<object>(DoOpenFirstPage);
            FirstPageCommand.DoCanExecute = delegate (object o) { return true; };

            PreviousPageCommand = new CommandBase();
            PreviousPageCommand.DoExecute = new Action<object>(DoOpenPreviousPage);
            PreviousPageCommand.DoCanExecute = delegate (object o) { return true; };

            NextPageCommand = new CommandBase();
            NextPageCommand.DoExecute = new Action<object>(DoOpenNextPage);
            NextPageCommand.DoCanExecute = delegate (object o) { return true; };

            LastPageCommand = new CommandBase();
            LastPageCommand.DoExecute = new Action<object>(DoOpenLastPage);
            LastPageCommand.DoCanExecute = delegate (object o) { return true; };

            //跳转页
            GotoPageCommand = new CommandBase();
            GotoPageCommand.DoExecute = new Action<object>(DoOpenGotoPage);
            GotoPageCommand.DoCanExecute = delegate (object o) { return true; };
        }

        //界面的数据与函数绑定
        /// <summary>
        /// OutBoxView中的方法：删除短信
        /// </summary>
        public void DoDeleteSMS(object o)
        {
            // True only when the page has rows and every one is checked. An empty page gives null
            // and falls to the else branch, which returns without deleting.
            if (IsAllDevicesSelected == true)
            {
                // Removing a full page lowers the page count by one, and if the current page is
                // now past the end it steps back. For example, page 3 of 3 becomes page 2 of 2,
                // while page 1 stays at 1.
                totalPageNo--;
                if (currentPageNo > totalPageNo && currentPageNo > 1) currentPageNo--;

                // Builds a parenthesised id list from the last row to the first; rows with Ids 3,
                // 4, 5 give (5,4,3).
                string ids = "(";
                for (int i = OutSMSList.Count - 1; i >= 0; i--)
                {
                    if (i != 0)
                    {
                        ids += OutSMSList[i].Id.ToString();
                        ids += ",";
                    } else
                    {
                        ids += OutSMSList[i].Id.ToString();
                        ids += ")";
                    }
                }

                LocalDataAccess.GetInstance().DeleteSomeSelectedOutSMSInfo(ids);
            }
            else
            {
                // Same list form, but with checked rows only. Checked Ids 3 and 5 give (5,3, and
                // the trailing comma is then replaced by a closing parenthesis.
                string str = "(";
                for (int i = OutSMSList.Count-1; i >= 0; i--)
                {
                    if (OutSMSList[i].IsSelected == true)
                    {
                        str += OutSMSList[i].Id.ToString();
                        str += ",";
                    }
                }

                string ids = str;
                if (str[str.Length - 1] == ',')
                {
                    ids = str.Substring(0, str.Length - 1) + ")";
                }

                // With nothing checked, no comma was ever added and the string stays (, so no
                // delete is issued.
                if (ids == "(") return;

                LocalDataAccess.GetInstance().DeleteSomeSelectedOutSMSInfo(ids);
            }
        }

        /// <summary>
        /// OutBoxView中的方法：导出短信
        /// </summary>
        public void DoExportSMS(object o)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "Only Support Export All SMS";
            saveFileDialog.Filter = "Excel Document (*.xlsx)|*.xlsx";


            // The default name is OutBox followed by the current time formatted as yyyyMMddHHmmss.
            string DefaultFileName = "OutBox" + DateTime.Now.ToString("yyyyMMddHHmmss");
            saveFileDialog.FileName = DefaultFileName;

            if (saveFileDialog.ShowDialog() == true)
            {
                var filepath = Path.GetFullPath(saveFileDialog.FileName);

                var msgviewlist = new ObservableCollection<InboxSMSModel>();

                // Any exception while reading or writing the workbook is caught, and its full text
                // is shown instead of the row count.
                try
                {
                    //访问数据库中的数据
                    msgviewlist = LocalDataAccess.GetInstance().SyncOutSMSToView();

                    // Every outbox record is read, ignoring the current page, search text and
                    // filters. cnt counts the rows written for the final message.
                    var cnt = 0;
                    using (var workbook = new XLWorkbook())
                    {
                        var sheet = workbook.Worksheets.Add("sheet1");
                        sheet.Cell(1, 1).Value = "Port";
                        sheet.Cell(1, 2).Value = "State";
                        sheet.Cell(1, 3).Value = "Receiver";
                        sheet.Cell(1, 4).Value = "Content";
                        sheet.Cell(1, 5).Value = "Send Time";

                        // Row 1 holds the headers, so data starts at row 2. The Receiver column is
                        // filled from Sender and Send Time from ReceiveDate.
                        var index = 2;
                        foreach (var msgview in msgviewlist)
                        {
                            sheet.Cell(index, 1).Value = msgview.Port;
                            sheet.Cell(index, 2).Value = msgview.State;
                            sheet.Cell(index, 3).Value = msgview.Sender;
                            sheet.Cell(index, 4).Value = msgview.Content;
                            sheet.Cell(index, 5).Value = msgview.ReceiveDate;

                            index += 1;
                            cnt += 1;
                        }
                        workbook.SaveAs(filepath);
                    }

                    //弹出提示信息：导出了多少行短信
                    var str = ("Export " + cnt.ToString() + " rows successfully!");
                    new MessageBoxWindow(str).Show();
                }
                catch (Exception e)
                {
                    //弹出提示信息：失败了
                    new MessageBoxWindow(e.ToString()).Show();
                }
            }
        }

        /// <summary>
        /// MvvM:OutBoxViewModel:搜索
        /// </summary>
        public void DoSearchSMS(object o)
        {
            // A search always restarts at page 1 with the current state and refreshes both the
            // total count and the page label; the paging commands refresh only the label.
            OutSMSList = LocalDataAccess.GetInstance().SearchOutSMSInfoToView(1, out totalPageNo, out totalNo, smsSearchModel.SearchText, StartDateTime, EndDateTime, SMSPort, SelectedState);
            currentPageNo = 1;

            changePagemodel.TotalNo = totalNo.ToString();
            changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();

        }


        #region 切换
        /// <summary>
        /// 打开第一页
        /// </summary>
        public void DoOpenFirstPage(object o)
        {
            OutSMSList = LocalDataAccess.GetInstance().SearchOutSMSInfoToView(1, out totalPageNo, out totalNo, smsSearchModel.SearchText, StartDateTime, EndDateTime, SMSPort, SelectedState);
            currentPageNo = 1;
            changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
        }

        /// <summary>
        ///  打开上一页
        /// </summary>
        public void DoOpenPreviousPage(object o)
        {
            if (currentPageNo > 1)
            {
                // The target page is fetched first and currentPageNo changes afterwards, so the
                // label shows the page just loaded next to the total that query returned.
                OutSMSList = LocalDataAccess.GetInstance().SearchOutSMSInfoToView(currentPageNo - 1, out totalPageNo, out totalNo, smsSearchModel.SearchText, StartDateTime, EndDateTime, SMSPort, SelectedState);
                currentPageNo--;
                changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
            }

        }

        /// <summary>
        /// 打开下一页
        /// </summary>
        public void DoOpenNextPage(object o)
        {
            // Stops at the last known page, using totalPageNo from the previous query.
            if (currentPageNo < totalPageNo)
            {
                OutSMSList = LocalDataAccess.GetInstance().SearchOutSMSInfoToView(currentPageNo + 1, out totalPageNo, out totalNo, smsSearchModel.SearchText, StartDateTime, EndDateTime, SMSPort, SelectedState);
                currentPageNo++;
                changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
            }
        }

        /// <summary>
        /// 打开最后一页
        /// </summary>
        public void DoOpenLastPage(object o)
        {
            // Jumps to the page count from the previous query. The query may return a new total,
            // and the label then shows that total beside the page number set here.
            currentPageNo = totalPageNo;
            OutSMSList = LocalDataAccess.GetInstance().SearchOutSMSInfoToView(currentPageNo, out totalPageNo, out totalNo, smsSearchModel.SearchText, StartDateTime, EndDateTime, SMSPort, SelectedState);
            changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
        }

        /// <summary>
        /// 打开指定页
        /// </summary>
        public void DoOpenGotoPage(object o)
        {
            // Empty goto text does nothing.
            if (!string.IsNullOrEmpty(changePagemodel.GotoPage))
            {
                int gotoPage;
                // A non-numeric entry leaves gotoPage at 0, which the range check rejects. For
                // example, abc, or 9 with 5 pages, is ignored, while 3 loads page 3 and labels it
                // 3/5.
                int.TryParse(changePagemodel.GotoPage, out gotoPage);
                if ((gotoPage <= 0) || gotoPage > totalPageNo)
                {
                }
                else
                {
                    currentPageNo = gotoPage;

                    OutSMSList = LocalDataAccess.GetInstance().SearchOutSMSInfoToView(currentPageNo, out totalPageNo, out totalNo, smsSearchModel.SearchText, StartDateTime, EndDateTime, SMSPort, SelectedState);
                    changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
                }
            }
        }

        #endregion
    }
}
