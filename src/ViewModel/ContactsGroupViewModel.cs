/*
 * Lists contact groups one page at a time and offers add, edit, delete and paging commands. Each
 * page comes from SyncContactGroupsInfoToView, which returns the page's rows and, through out
 * parameters, the page count and the row count. totalPageNo, currentPageNo and changePagemodel are
 * static, so all instances share the current page and the pager text. Paging commands reload
 * ContactGroupList and rewrite changePagemodel.PageSize as "current/total". Delete works from the
 * IsSelected flags of the rows on the current page only.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using BrineRex.Common;
using BrineRex.DataAccess;
using BrineRex.Model;
using BrineRex.View;

namespace BrineRex.ViewModel
{
    public class ContactsGroupViewModel : NotifyBase
    {
        private ObservableCollection<ContactsGroupModel> _contactGroupList;
        public ObservableCollection<ContactsGroupModel> ContactGroupList
        {
            get
            {
                return _contactGroupList;
            }
            set
            {
                if (_contactGroupList != value)
                {
                    _contactGroupList = value;
                    DoNotify("ContactGroupList");
                }
            }
        }

        /// <summary>
        /// Static and shared by all instances; each page query overwrites it.
        /// </summary>
        public static int totalPageNo = 1;
        public static int currentPageNo = 1;
        /// <summary>
        /// Row count across all pages, as last reported by the page query.
        /// </summary>
        public int totalNo = 0;

        /// <summary>
        /// Holds the pager text: PageSize as "current/total", GotoPage as the typed target page,
        /// and TotalNo as the row count.
        /// </summary>
        public static ChangePageModel changePagemodel { get; set; }

        public CommandBase OpenAddGroupWindowCommand { get; set; }

        public CommandBase DeleteGroupCommand { get; set; }

        public CommandBase OpenEditGroupWindowCommand { get; set; }

        public CommandBase FirstPageCommand { get; set; }
        public CommandBase PreviousPageCommand { get; set; }
        public CommandBase NextPageCommand { get; set; }
        public CommandBase LastPageCommand { get; set; }
        public CommandBase GotoPageCommand { get; set; }
        /// <summary>
        /// Tri-state summary of the current page's rows. It is true or false when every row agrees,
        /// and null when they differ or the page is empty. For example, rows marked true, true give
        /// true; rows marked true, false give null.
        /// </summary>
        public bool? IsAllDevicesSelected
        {
            get
            {
                var selectedstates = ContactGroupList.Select(item => item.IsSelected).Distinct().ToList();
                return (selectedstates.Count == 1 ? selectedstates.Single() : (bool?)null);
            }
            // A null value is ignored; true or false is written to every row of the current page,
            // and then the change is announced.
            set
            {
                if (value.HasValue)
                {
                    SelectAll(value.Value, ContactGroupList);
                    DoNotify("IsAllDevicesSelected");
                }
            }
        }
        public ContactsGroupViewModel()
        {
            // The database query fills totalPageNo and totalNo as out values for the page it
            // returns. A new instance starts again on page 1.
            currentPageNo = 1;
            ContactGroupList = LocalDataAccess.GetInstance().SyncContactGroupsInfoToView(currentPageNo, out totalPageNo, out totalNo);
            OpenAddGroupWindowCommand = new CommandBase()
            {
                DoExecute = new Action<object>(DoOpenAddContactsGroupWindow),
                DoCanExecute = new Func<object, bool>((o) =>
                {
                    return true;
                })
            };
            DeleteGroupCommand = new CommandBase()
            {
                DoExecute = new Action<object>(DoDeleteContactGroup),
                DoCanExecute = new Func<object, bool>((o) =>
                {
                    return true;
                })
            };
            OpenEditGroupWindowCommand = new CommandBase()
            {
                DoExecute = new Action<object>(DoOpenEditContactsGroupWindow),
                DoCanExecute = new Func<object, bool>((o) =>
                {
                    return true;
                })
            };
            FirstPageCommand = new CommandBase()
            {
                DoExecute = new Action<object>(DoOpenFirstPage),
                DoCanExecute = new Func<object, bool>((o) =>
                {
                    return true;
                })
            };
            PreviousPageCommand = new CommandBase()
            {
                DoExecute = new Action<object>(DoOpenPreviousPage),
                DoCanExecute = new Func<object, bool>((o) =>
                {
                    return true;
                })
            };
            NextPageCommand = new CommandBase()
            {
                DoExecute = new Action<object>(DoOpenNextPage),
                DoCanExecute = new Func<object, bool>((o) =>
                {
                    return true;
                })
            };
            LastPageCommand = new CommandBase()
            {
                DoExecute = new Action<object>(DoOpenLastPage),
                DoCanExecute = new Func<object, bool>((o) =>
                {
                    return true;
                })
            };
            GotoPageCommand = new CommandBase()
            {
                DoExecute = new Action<object>(DoOpenGotoPage),
                DoCanExecute = new Func<object, bool>((o) =>
                {
                    return true;
                })
            };
            // Built after the first query, so PageSize shows 1 over the total it reported, for
            // example "1/4".
            changePagemodel = new ChangePageModel
            {
                PageSize = "1/" + totalPageNo.ToString(),
                GotoPage = "1",
                TotalNo = totalNo.ToString()
            };


        }

        /// <summary>
        /// Sets IsSelected on each given group; an empty sequence changes nothing.
        /// </summary>
        private static void SelectAll(bool select, IEnumerable<ContactsGroupModel> groups)
        {
            foreach (var item in groups)
            {
                item.IsSelected = select;
            }

        }
        /// <summary>
        /// Passes the same parenthesised ID list, such as "(9,7,4)", to both delete calls: one for
        /// the groups and one for their grouping rows.
        /// </summary>
        public void DoDeleteContactGroup(object o)
        {
            // When every row on the page is selected, the page count drops by one. If the current
            // page is then past the new count and is not page 1, it steps back one.
            if(IsAllDevicesSelected == true)
            {
                totalPageNo -= 1;
                if (currentPageNo > 1 && currentPageNo > totalPageNo)
                {
                    currentPageNo -= 1;
                }
                string s="(";
                // Walks from the last row to the first. Each ID except the first row's is followed
                // by a comma, and the first row's closes the list with ")". Rows with IDs 4, 7, 9
                // give "(9,7,4)".
                for(int i=ContactGroupList.Count-1;i>=0;i--)
                {
                    if(i!=0)
                    {
                        s += ContactGroupList[i].ID.ToString();
                        s += ",";
                    }
                    else
                    {
                        s += ContactGroupList[i].ID.ToString();
                        s += ")";
                    }
                }
                LocalDataAccess.GetInstance().DeleteSomeSelectedContactGroupInfo(s);
                LocalDataAccess.GetInstance().DeleteSomeSelectedContactGroupInfoFromGrouping(s);
            }
            else
            {
                // An empty page also lands here, because the summary is null for it. Only rows
                // with IsSelected set are added, each followed by a comma: with rows 4, 7, 9 and
                // rows 4 and 9 selected, s is "(9,4," until the trailing comma is replaced.
                string s="(";
                for (int i = ContactGroupList.Count - 1; i >= 0; i--)
                {
                    if (ContactGroupList[i].IsSelected)
                    {
                        s += ContactGroupList[i].ID.ToString();
                        s += ",";
                    }
                    
                }
                // The trailing comma is swapped for ")"; with no row selected, s stays "(" and
                // nothing is deleted.
                if(s[s.Length-1]==',')
                {
                    s = s.Substring(0, s.Length - 1)+")";
                }
                if (s == "(") return;
                LocalDataAccess.GetInstance().DeleteSomeSelectedContactGroupInfo(s);
                LocalDataAccess.GetInstance().DeleteSomeSelectedContactGroupInfoFromGrouping(s);
            }
            
        }
        /// <summary>
        /// Shows AddContactsGroupView in the "RootDialog" host and waits until it closes.
        /// </summary>
        public async void DoOpenAddContactsGroupWindow(object o)
        {
            var view = new AddContactsGroupView();
            var result = await DialogHost.Show(view, "RootDialog");
    
        }

        public async void DoOpenEditContactsGroupWindow(object o)
        {
            // o must be the clicked Button, whose Tag holds the group's ID; a null o passes the
            // cast and is stopped by the check below.
            Button btn =(Button) o;
            if (null != btn)
            {
                int groupID = Convert.ToInt32(btn.Tag);
                var view = new EditContactsGroupView(groupID);
                var result = await DialogHost.Show(view, "RootDialog");
            }
            
        }

        /// <summary>
        /// Always reloads page 1, even when already on it, then refreshes PageSize with the total
        /// the query just reported.
        /// </summary>
        public void DoOpenFirstPage(object o)
        {
            ContactGroupList = LocalDataAccess.GetInstance().SyncContactGroupsInfoToView(1, out totalPageNo, out totalNo);
            currentPageNo = 1;
            changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
        }
        public void DoOpenPreviousPage(object o)
        {
            // Does nothing on page 1. Otherwise it loads the previous page and only then moves
            // currentPageNo, so 3/5 becomes 2/5.
            if (currentPageNo > 1)
            {
                ContactGroupList = LocalDataAccess.GetInstance().SyncContactGroupsInfoToView(currentPageNo - 1, out totalPageNo, out totalNo);
                currentPageNo -= 1;
                changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
            }

        }
        public void DoOpenNextPage(object o)
        {
            // Does nothing on the last page; from 2/5 it loads page 3 and shows "3/5".
            if (currentPageNo < totalPageNo)
            {
                ContactGroupList = LocalDataAccess.GetInstance().SyncContactGroupsInfoToView(currentPageNo + 1, out totalPageNo, out totalNo);
                currentPageNo += 1;
                changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
            }

        }

        public void DoOpenLastPage(object o)
        {
            // currentPageNo is set to the old total before the query, which may report a new
            // totalPageNo. PageSize is then written as that new total over itself, for example
            // "5/5".
            currentPageNo = totalPageNo;
            ContactGroupList = LocalDataAccess.GetInstance().SyncContactGroupsInfoToView(totalPageNo, out totalPageNo, out totalNo);
            changePagemodel.PageSize = totalPageNo.ToString() + "/" + totalPageNo.ToString();
        }
        public void DoOpenGotoPage(object o)
        {
            if (!string.IsNullOrEmpty(changePagemodel.GotoPage))
            {
                int pageno;
                // TryParse leaves pageno at 0 for text that is not a number, and the range check
                // then rejects it. With 5 pages, "3" loads page 3, while "7" or "abc" changes
                // nothing.
                int.TryParse(changePagemodel.GotoPage, out pageno);
                if (pageno > 0 && pageno <= totalPageNo)
                {
                    currentPageNo = pageno;
                    // PageSize is written before the query, so it uses the page count known before
                    // this load.
                    changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
                    ContactGroupList = LocalDataAccess.GetInstance().SyncContactGroupsInfoToView(pageno, out totalPageNo, out totalNo);
                }

            }

        }
    }
}
