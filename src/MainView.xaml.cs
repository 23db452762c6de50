/*
 * Builds the main window around a MainViewModel and keeps each list page in step with the local
 * database. The constructor subscribes static Sync handlers to the data-access change events. Most
 * handlers query the page that the list's view model currently shows, hand the rows to the view's
 * static Sync method, and write the "current/total" page text and the row count into that list's
 * pager model. Paging and filter state live in static fields of the view models, so the handlers
 * need no window instance. The remaining handlers drag, minimize, maximize or restore, and close
 * the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using BrineRex.DataAccess;
using BrineRex.Model;
using BrineRex.View;
using BrineRex.ViewModel;

namespace BrineRex
{
    /// <summary>
    /// MainView.xaml 的交互逻辑
    /// </summary>
    public partial class MainView : Window
    {
        public MainView()
        {
            InitializeComponent();
            MainViewModel mainViewModel = new MainViewModel();
            this.DataContext = mainViewModel;
            // DashBoardView shows until a side button is pressed.
            mainViewModel.DoNavigate("DashBoard");

            // App creates this window once, so every list page is refreshed once per change.
            LocalDataAccess.SqliteUpdateHandler += SyncDevices;
            LocalDataAccess.SqliteContactUpdateHandler += SyncContacts;
            LocalDataAccess.SqliteContactGroupUpdateHandler += SyncContactGroups;
            LocalDataAccess.SqliteInSMSUpdateHandler += SyncInSMS;
            LocalDataAccess.SqliteOutSMSUpdateHandler += SyncOutSMS;
            LocalDataAccess.SqliteRepetitiveSMSUpdateHandler += SyncRepetitiveSMS;
            LocalDataAccess.SqliteScheduledSMSUpdateHandler += SyncScheduledSMS;
            // No gateway connection survives a restart, so every stored device starts disconnected.
            _ = LocalDataAccess.GetInstance().UpdateAllDeviceConnectStatus("Disconnected");
        }

        #region Refresh on database changes
        // The handlers run on the thread that wrote to the database; the views' Sync methods move
        // to the UI thread. Each reloads the page's current page number with its filters, and a
        // page whose view model does not exist yet is skipped.
        private static void SyncDevices()
        {
            // Devices are reloaded as one list with no page number or filter, so there is no pager
            // text to update here.
            DevicesView.SyncDeviceFromDatabase(LocalDataAccess.GetInstance().SyncDeviceInfoToView());
        }

        private static void SyncContacts()
        {
            // A null pager model means the Contacts page has not been created yet; the lines below
            // dereference it and ContactsView.contactsViewModel.
            if (ContactsViewModel.changePagemodel == null)
            {
                return;
            }
            ObservableCollection<ContactModel> list;
            // An empty search box reloads the plain page, and any text reruns the search, keeping
            // the same page number.
            if (string.IsNullOrEmpty(ContactsViewModel.contactSearchModel.SearchText))
            {
                // The out arguments write the new page count and row count straight into the
                // static fields that the two lines after the view update then format.
                list = LocalDataAccess.GetInstance().SyncContactInfoToView(ContactsViewModel.currentPageNo, out ContactsViewModel.totalPageNo, out ContactsView.contactsViewModel.totalNo);
            }
            else
            {
                list = LocalDataAccess.GetInstance().SearchContactInfoToView(ContactsViewModel.currentPageNo, ContactsViewModel.contactSearchModel.SearchText, out ContactsViewModel.totalPageNo, out ContactsView.contactsViewModel.totalNo);
            }
            ContactsView.SyncContactFromDatabase(list);
            // With page 2 of 5 the pager shows "2/5".
            ContactsViewModel.changePagemodel.PageSize = ContactsViewModel.currentPageNo.ToString() + "/" + ContactsViewModel.totalPageNo.ToString();
            ContactsViewModel.changePagemodel.TotalNo = ContactsView.contactsViewModel.totalNo.ToString();
        }

        private static void SyncContactGroups()
        {
            if (ContactsGroupViewModel.changePagemodel == null)
            {
                return;
            }
            // Groups have no search text, so only the page number selects the rows.
            ContactsGroupView.SyncContactGroupsFromDatabase(LocalDataAccess.GetInstance().SyncContactGroupsInfoToView(ContactsGroupViewModel.currentPageNo, out ContactsGroupViewModel.totalPageNo, out ContactsGroupView.contactsGroupViewModel.totalNo));
            ContactsGroupViewModel.changePagemodel.PageSize = ContactsGroupViewModel.currentPageNo.ToString() + "/" + ContactsGroupViewModel.totalPageNo.ToString();
            ContactsGroupViewModel.changePagemodel.TotalNo = ContactsGroupView.contactsGroupViewModel.totalNo.ToString();
        }

        private static void SyncInSMS()
        {
            // The inbox is tested through its IsInitialized flag rather than through a null pager
            // model.
            if (!InBoxViewModel.IsInitialized)
            {
                return;
            }
            // Besides the page number, the query carries the inbox's search text, date range, port
            // and state filters, so a refresh keeps the rows the user filtered for.
            InboxView.SyncInSMSFromDatabase(LocalDataAccess.GetInstance().SearchInSMSInfoToView(InBoxViewModel.currentPageNo, out InBoxViewModel.totalPageNo, out InboxView.inBoxViewModel.totalNo, InBoxViewModel.smsSearchModel.SearchText, InBoxViewModel.StartDateTime, InBoxViewModel.EndDateTime, InBoxViewModel.SMSPort, InBoxViewModel.State));
            InBoxViewModel.changePagemodel.PageSize = InBoxViewModel.currentPageNo.ToString() + "/" + InBoxViewModel.totalPageNo.ToString();
            InBoxViewModel.changePagemodel.TotalNo = InboxView.inBoxViewModel.totalNo.ToString();
        }

        private static void SyncOutSMS()
        {
            if (OutBoxViewModel.changePagemodel == null)
            {
                return;
            }
            // This has the same shape as the inbox refresh, with the outbox's SelectState as the
            // state filter.
            OutboxView.SyncOutSMSFromDatabase(LocalDataAccess.GetInstance().SearchOutSMSInfoToView(OutBoxViewModel.currentPageNo, out OutBoxViewModel.totalPageNo, out OutboxView.outBoxViewModel.totalNo, OutBoxViewModel.smsSearchModel.SearchText, OutBoxViewModel.StartDateTime, OutBoxViewModel.EndDateTime, OutBoxViewModel.SMSPort, OutBoxViewModel.SelectState));
            OutBoxViewModel.changePagemodel.PageSize = OutBoxViewModel.currentPageNo.ToString() + "/" + OutBoxViewModel.totalPageNo.ToString();
            OutBoxViewModel.changePagemodel.TotalNo = OutboxView.outBoxViewModel.totalNo.ToString();
        }

        private static void SyncRepetitiveSMS()
        {
            // The Send SMS page's template list follows the table whether or not the page exists.
            SendSMSViewModel.SyncRepetitiveSMSList();
            // Only the Repetitive SMS page itself is skipped while its view model is null; the
            // template list above is already refreshed.
            if (RepetitiveSMSView.repetitiveSMSViewModel == null)
            {
                return;
            }
            // The page number comes from the static field of RepetitiveSMSViewModel, while the row
            // count lands on the view's own view model instance.
            RepetitiveSMSView.SyncRepetitiveSMSFromDatabase(LocalDataAccess.GetInstance().SyncRepetitiveSMSInfoToViewByPage(RepetitiveSMSViewModel.currentPageNo, out RepetitiveSMSViewModel.totalPageNo, out RepetitiveSMSView.repetitiveSMSViewModel.totalNo));
            RepetitiveSMSViewModel.changePagemodel.PageSize = RepetitiveSMSViewModel.currentPageNo.ToString() + "/" + RepetitiveSMSViewModel.totalPageNo.ToString();
            RepetitiveSMSViewModel.changePagemodel.TotalNo = RepetitiveSMSView.repetitiveSMSViewModel.totalNo.ToString();
        }

        private static void SyncScheduledSMS()
        {
            // This is skipped until the Scheduled SMS view has created its view model.
            if (ScheduledSMSView.scheduledSMSViewModel == null)
            {
                return;
            }
            ScheduledSMSView.SyncScheduledSMSFromDatabase(LocalDataAccess.GetInstance().SyncScheduledSMSToViewByPage(ScheduleSMSViewModel.currentPageNo, out ScheduleSMSViewModel.totalPageNo, out ScheduledSMSView.scheduledSMSViewModel.totalNo));
            ScheduleSMSViewModel.changePagemodel.PageSize = ScheduleSMSViewModel.currentPageNo.ToString() + "/" + ScheduleSMSViewModel.totalPageNo.ToString();
            ScheduleSMSViewModel.changePagemodel.TotalNo = ScheduledSMSView.scheduledSMSViewModel.totalNo.ToString();
        }
        #endregion
        /// <summary>
        /// DragMove throws unless the left button is down, so the state is checked first.
        /// </summary>
        private void WinMove_LeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //判断左键是否按下
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                //移动窗体
                this.DragMove();
            }
        }

        #region 窗体操作
        /// <summary>
        /// 最小化窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_WindowMinimize(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// 窗体还原
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_WindowRestore(object sender, RoutedEventArgs e)
        {
            // Maximized goes back to Normal, and any other state, including Minimized, goes to
            // Maximized.
            this.WindowState = this.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }
        /// <summary>
        /// 关闭窗口实例
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_WindowClose(object sender, RoutedEventArgs e)
        {
            // Closing this window ends the ShowDialog call in App, which then shuts the
            // application down.
            this.Close();
        }
        #endregion
    }
}
