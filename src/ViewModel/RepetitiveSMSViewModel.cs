/*
 * Backs the list of repetitive SMS entries. It loads them a page at a time from LocalDataAccess,
 * tracks row checkboxes, deletes checked entries, and opens add and edit dialogs in the RootDialog
 * host. There are no filters: each page query takes only the page number and returns totalPageNo
 * and totalNo through out parameters. The static page counters and changePagemodel are reset by
 * every new instance, and after each page loads the label is rebuilt as current/total.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

using BrineRex.Common;
using BrineRex.DataAccess;
using BrineRex.Model;
using BrineRex.View;

using MaterialDesignThemes.Wpf;

namespace BrineRex.ViewModel
{
    /// <summary>
    /// RepetitiveSMS窗口的MVVM：RepetitiveSMSViewModel
    /// </summary>
    public class RepetitiveSMSViewModel : NotifyBase
    {
        /// <summary>
        /// Static, so all instances share the current page and page count; the constructor sets
        /// currentPageNo back to 1.
        /// </summary>
        public static int totalPageNo = 1;
        public static int currentPageNo = 1;

        private ObservableCollection<RepetitiveSMSModel> _RepetitiveSMSList;

        /// <summary>
        /// Pager state bound to the view: page label, total row count and goto-page text.
        /// </summary>
        public static ChangePageModel changePagemodel { get; set; }

        public ObservableCollection<RepetitiveSMSModel> RepetitiveSMSList
        {
            get { return _RepetitiveSMSList; }
            set
            {
                // An unchanged reference is skipped, so only a new collection raises the
                // notification.
                if (_RepetitiveSMSList == value) return;
                _RepetitiveSMSList = value;

                DoNotify("RepetitiveSMSList");

            }
        }

        /// <summary>
        /// 数据绑定
        /// RadioButton：是否全选
        /// </summary>
        public bool? IsAllDevicesSelected  // 可空类型（bool?）：值类型（true或false）和null
        {
            get
            {
                // A single distinct IsSelected value is returned, while mixed or empty lists give
                // null; for example, [false, false] gives false and [true, false] gives null.
                var isSelectedItems = RepetitiveSMSList.Select(item => item.IsSelected).Distinct().ToList();
                return isSelectedItems.Count == 1 ? isSelectedItems.Single() : (bool?)null;
            }
            set
            {
                // A null value is ignored, so the indeterminate checkbox state never changes the
                // rows.
                if (!value.HasValue) return;
                SelectAll(value.Value, RepetitiveSMSList);
                DoNotify("IsAllDevicesSelected");
            }
        }

        /// <summary>
        /// 循环设置CheckBox为选中或为不选中
        /// </summary>
        /// <param name="select"></param>
        /// <param name="smsList"></param>
        private static void SelectAll(bool select, IEnumerable<RepetitiveSMSModel> smsList)
        {
            foreach (var sms in smsList)
            {
                sms.IsSelected = select;
            }
        }

        public CommandBase OpenAddRepetitiveSMSWindowCommand { get; set; }
        public CommandBase DeleteRepetitiveSMSCommand { get; set; }
        public CommandBase OpenEditRepetitiveSMSWindowCommand { get; set; }

        ////分页按钮
        //分页Page
        public CommandBase FirstPageCommand { get; set; }
        public CommandBase PreviousPageCommand { get; set; }
        public CommandBase NextPageCommand { get; set; }
        public CommandBase LastPageCommand { get; set; }
        public CommandBase GotoPageCommand { get; set; }


        /// <summary>
        /// Total stored entries from the latest page query; the add dialog checks its limit against
        /// this value.
        /// </summary>
        public int totalNo = 0;

        public RepetitiveSMSViewModel()
        {
            // Commands are wired before the first load, and each one can always run.
            OpenAddRepetitiveSMSWindowCommand = new CommandBase();
            OpenAddRepetitiveSMSWindowCommand.DoExecute = new Action<object>(DoOpenAddRepetitiveSMSWindow);
            OpenAddRepetitiveSMSWindowCommand.DoCanExecute = delegate (object o) { return true; };

            DeleteRepetitiveSMSCommand = new CommandBase();
            DeleteRepetitiveSMSCommand.DoExecute = new Action<object>(DoDeleteRepetitiveSMS);
            DeleteRepetitiveSMSCommand.DoCanExecute = delegate (object o) { return true; };

            OpenEditRepetitiveSMSWindowCommand = new CommandBase();
            OpenEditRepetitiveSMSWindowCommand.DoExecute = new Action<object>(DoOpenEditRepetitiveSMSWindow);
            OpenEditRepetitiveSMSWindowCommand.DoCanExecute = delegate (object o) { return true; };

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
            NextPageCommand.DoCanExecute = o => true;

            LastPageCommand = new CommandBase();
            LastPageCommand.DoExecute = new Action<object>(DoOpenLastPage);
            LastPageCommand.DoCanExecute = o => true;

            //跳转页
            GotoPageCommand = new CommandBase();
            GotoPageCommand.DoExecute = new Action<object>(DoOpenGotoPage);
            GotoPageCommand.DoCanExecute = o => true;

            // An empty collection is assigned first and then replaced by page 1, and each of the
            // two assignments raises its own notification.
            RepetitiveSMSList = new ObservableCollection<RepetitiveSMSModel>();
            currentPageNo = 1;
            RepetitiveSMSList = LocalDataAccess.GetInstance().SyncRepetitiveSMSInfoToViewByPage(currentPageNo, out totalPageNo, out totalNo);

            // Built after the load so it can show the fresh page count, e.g. 1/4.
            changePagemodel = new ChangePageModel { PageSize = "1/" + totalPageNo.ToString(), GotoPage = "1", TotalNo = totalNo.ToString() };
        }

        /// <summary>
        /// AddSMSView
        /// </summary>
        /// <param name="o"></param>
        public async void DoOpenAddRepetitiveSMSWindow(object o)
        {
            //最多添加100条
            if (totalNo >= 100)
            {
                // The limit uses totalNo from the last page query, so once 100 entries are counted
                // the dialog is not opened and only this message appears.
                var msg = "Maximimum is 100!";
                new MessageBoxWindow(msg).Show();
                return;
            }

            //初始化页面
            var view = new AddRepetitiveSMSView();

            //打开页面
            var result = await DialogHost.Show(view, "RootDialog");
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="o"></param>
        public void DoDeleteRepetitiveSMS(object o)
        {
            // Counts as all selected only when the page is not empty. An empty page takes the else
            // branch and returns without deleting.
            if (IsAllDevicesSelected == true)
            {
                // Deleting a full page lowers the page count and, if needed, steps back one page.
                // For example, page 4 of 4 becomes page 3 of 3, while page 1 is kept.
                totalPageNo--;
                if (currentPageNo > totalPageNo && currentPageNo > 1) currentPageNo--;

                // IDs are joined from the last row to the first; for example, IDs 7 and 8 give
                // (8,7).
                string ids = "(";
                for (int i = RepetitiveSMSList.Count - 1; i >= 0; i--)
                {
                    if (i != 0)
                    {
                        ids += RepetitiveSMSList[i].ID.ToString();
                        ids += ",";
                    } else
                    {
                        ids += RepetitiveSMSList[i].ID.ToString();
                        ids += ")";
                    }
                }

                LocalDataAccess.GetInstance().DeleteSomeSelectedRepetitiveSMSInfo(ids);
            }
            else
            {
                // Only checked rows are added, and the trailing comma is later swapped for a
                // closing parenthesis.
                string str = "(";
                for (int i = RepetitiveSMSList.Count - 1; i >= 0; i--)
                {
                    if (RepetitiveSMSList[i].IsSelected == true)
                    {
                        str += RepetitiveSMSList[i].ID.ToString();
                        str += ",";
                    }
                }

                string ids = str;
                if (str[str.Length - 1] == ',')
                {
                    ids = str.Substring(0, str.Length - 1) + ")";
                }

                // With nothing checked, the string stays just ( and no delete runs.
                if (ids == "(") return;

                LocalDataAccess.GetInstance().DeleteSomeSelectedRepetitiveSMSInfo(ids);
            }
        }

        /// <summary>
        /// EditWindow
        /// </summary>
        /// <param name="o"></param>
        public async void DoOpenEditRepetitiveSMSWindow(object o)
        {
            // The command parameter must be the clicked Button. A null parameter stops here;
            // otherwise its Tag holds the entry ID that is passed to the edit view.
            var btn = (Button)o;
            if (btn is null)
            {
                return;
            } else
            {
                int ID = Convert.ToInt32(btn.Tag);

                //初始化窗口
                var view = new EditRepetitiveSMSView(ID);

                //打开页面
                var result = await DialogHost.Show(view, "RootDialog");
            }
        }

        #region 切换
        /// <summary>
        /// 打开第一页
        /// </summary>
        public void DoOpenFirstPage(object o)
        {
            // Loads page 1 and resets the counter, and the query refreshes totalPageNo.
            RepetitiveSMSList = LocalDataAccess.GetInstance().SyncRepetitiveSMSInfoToViewByPage(1, out totalPageNo, out totalNo);
            currentPageNo = 1;
            changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
        }

        /// <summary>
        /// 打开上一页
        /// </summary>
        public void DoOpenPreviousPage(object o)
        {
            if (currentPageNo > 1)
            {
                // The page is fetched before the decrement, so currentPageNo moves only after the
                // page has loaded.
                RepetitiveSMSList = LocalDataAccess.GetInstance().SyncRepetitiveSMSInfoToViewByPage(currentPageNo - 1, out totalPageNo, out totalNo);
                currentPageNo--;
                changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
            }
        }

        /// <summary>
        /// 打开下一页
        /// </summary>
        public void DoOpenNextPage(object o)
        {
            // Bounded by the page count returned by the last query.
            if (currentPageNo < totalPageNo)
            {
                RepetitiveSMSList = LocalDataAccess.GetInstance().SyncRepetitiveSMSInfoToViewByPage(currentPageNo + 1, out totalPageNo, out totalNo);
                currentPageNo++;
                changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
            }
        }

        /// <summary>
        /// 打开最后一页
        /// </summary>
        public void DoOpenLastPage(object o)
        {
            // Uses the page count from the previous query as the target, and the query then
            // refreshes totalPageNo for the label.
            currentPageNo = totalPageNo;
            RepetitiveSMSList = LocalDataAccess.GetInstance().SyncRepetitiveSMSInfoToViewByPage(totalPageNo, out totalPageNo, out totalNo);
            changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
        }

        /// <summary>
        /// 打开指定页
        /// </summary>
        public void DoOpenGotoPage(object o)
        {
            if (!string.IsNullOrEmpty(changePagemodel.GotoPage))
            {
                int gotoPage;
                // Unparseable text yields 0 and is rejected, as is any number above the page
                // count; in both cases nothing happens.
                int.TryParse(changePagemodel.GotoPage, out gotoPage);
                if ((gotoPage <= 0) || gotoPage > totalPageNo)
                {
                }
                else
                {
                    currentPageNo = gotoPage;

                    RepetitiveSMSList = LocalDataAccess.GetInstance().SyncRepetitiveSMSInfoToViewByPage(gotoPage, out totalPageNo, out totalNo);
                    changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
                }
            }
        }

        #endregion
    }
}
