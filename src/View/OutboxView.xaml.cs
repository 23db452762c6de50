/*
 * Shows outgoing messages from one view model that is shared by every OutboxView instance. The
 * static sync method rebuilds that model's message list on the UI thread from a list it is given.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BrineRex.Model;
using BrineRex.ViewModel;

namespace BrineRex.View
{
    /// <summary>
    /// OutboxView.xaml 的交互逻辑
    /// </summary>
    public partial class OutboxView : UserControl
    {
        /// <summary>
        /// Created once when the type initializes, so every OutboxView and the static sync method
        /// work on the same model.
        /// </summary>
        public static OutBoxViewModel outBoxViewModel = new OutBoxViewModel();
        public OutboxView()
        {
            InitializeComponent();
            this.DataContext = outBoxViewModel;
            this.StateCombobox.ItemsSource = outBoxViewModel.StateList;
            // Index 0 selects the first entry of StateList as the starting filter value.
            this.StateCombobox.SelectedIndex = 0;
        }

        public static void SyncOutSMSFromDatabase(ObservableCollection<InboxSMSModel> list)
        {
            // Invoke runs the body synchronously on the UI thread, because the bound collection
            // must be changed on the thread that owns the grid.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                //首先清空datagrid的OutSMSList
                for (int i = outBoxViewModel.OutSMSList.Count - 1; i >= 0; i--)
                {
                    // The list is emptied from the last index down, so each index stays valid;
                    // with Count 3, indexes 2, 1 and 0 are removed in turn.
                    outBoxViewModel.OutSMSList.RemoveAt(i);
                }
                for (int i = 0; i <= list.Count - 1; i++)
                {
                    // Each row is a fresh copy with IsSelected reset to false, so the grid starts
                    // with no checked rows and never holds the caller's objects.
                    outBoxViewModel.OutSMSList.Add(new InboxSMSModel()
                    {
                        IsSelected = false,
                        Id = list[i].Id,
                        Port = list[i].Port,
                        State = list[i].State,
                        Content = list[i].Content,
                        Sender = list[i].Sender,
                        ReceiveDate = list[i].ReceiveDate
                    });
                }
            }));

        }

    }
}
