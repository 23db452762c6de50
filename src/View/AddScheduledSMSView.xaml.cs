/*
 * Builds the scheduled SMS form. Each new view replaces a static view model shared with other
 * code, fills its combo boxes and contact tree from that view model, and subscribes it to
 * contact-tree changes. SyncSpansListFromTCPFactory lets other code refresh the online span list
 * of the newest view model. It does nothing until a view has been built.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BrineRex.Model;
using BrineRex.TCPStack;
using BrineRex.ViewModel;

namespace BrineRex.View
{
    /// <summary>
    /// AddScheduledSMSView.xaml 的交互逻辑
    /// </summary>
    public partial class AddScheduledSMSView
    {
        public static AddScheduledSMSViewModel addScheduledSMSViewModel;
        public AddScheduledSMSView()
        {
            InitializeComponent();

            // The old view model's handler is detached from the static event before it is
            // replaced. Without this, the old view model would keep receiving change
            // notifications.
            if (addScheduledSMSViewModel != null) ContactsTreeViewModel.MyPropertyChanged -= addScheduledSMSViewModel.ReCheckSendChanged;
            addScheduledSMSViewModel = new AddScheduledSMSViewModel();

            DataContext = addScheduledSMSViewModel;

            // The combo boxes read their items straight from the view model's lists; selected
            // values come from CountryCode and Rate, and displayed text from CountryName and
            // RateName.
            OnlineDeviceComBox.ItemsSource = addScheduledSMSViewModel.OnlineSpansList;
            CountryCodeComBox.ItemsSource = addScheduledSMSViewModel.countryCodeList;
            CountryCodeComBox.DisplayMemberPath = "CountryName";
            CountryCodeComBox.SelectedValuePath = "CountryCode";

            SendRateComBox.ItemsSource = addScheduledSMSViewModel.sendRateList;
            SendRateComBox.DisplayMemberPath = "RateName";
            SendRateComBox.SelectedValuePath = "Rate";

            // The tree's children come from ContactsTreeViewModel.SetTree, and that same
            // collection becomes the tree view's items.
            addScheduledSMSViewModel.contactTree.Children = ContactsTreeViewModel.SetTree("Family");
            contactTreeView.ItemsSource = addScheduledSMSViewModel.contactTree.Children;
            // The handler is attached to a static event; the next view built takes it off again
            // before it replaces the view model.
            ContactsTreeViewModel.MyPropertyChanged += addScheduledSMSViewModel.ReCheckSendChanged;
            // The shared selection list is emptied, so a new form does not start with numbers
            // picked in an earlier one.
            ContactsTreeViewModel.SelectedNumberList.Clear();
        }

        public static void SyncSpansListFromTCPFactory()
        {
            // No view has been built yet, so there is no list to refresh.
            if (addScheduledSMSViewModel == null) return;

            // Dispatcher.Invoke runs the rebuild on the UI thread, since the list feeds a combo
            // box. It blocks the caller until the rebuild finishes.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // The list is rebuilt from scratch: every span of every connected TCP client is
                // added, in dictionary order.
                addScheduledSMSViewModel.OnlineSpansList.Clear();

                foreach (KeyValuePair<int, TCPClient> item in TCPClientFactory.GetInstance().TCPClientDictionary)
                {
                    foreach (string span in item.Value.spanList)
                    {
                        addScheduledSMSViewModel.OnlineSpansList.Add(span);
                    }
                }
            }));
        }
    }
}
