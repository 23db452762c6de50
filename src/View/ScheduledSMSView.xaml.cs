/*
 * Shows scheduled messages. The constructor stores its model in a static field that the static
 * sync method later uses. That method clears the model's list and refills it with copies of a
 * given list on the UI thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using BrineRex.Model;
using BrineRex.ViewModel;

namespace BrineRex.View
{
    /// <summary>
    /// ScheduledSMSView.xaml 的交互逻辑
    /// </summary>
    public partial class ScheduledSMSView : UserControl
    {
        /// <summary>
        /// Assigned in the constructor only; SyncScheduledSMSFromDatabase dereferences it, so it
        /// needs a view to have been constructed first.
        /// </summary>
        public static ScheduleSMSViewModel scheduledSMSViewModel;
        public ScheduledSMSView()
        {
            InitializeComponent();
            scheduledSMSViewModel = new ScheduleSMSViewModel();
            this.DataContext = scheduledSMSViewModel;
        }

        public static void SyncScheduledSMSFromDatabase(ObservableCollection<ScheduledSMSModel> list)
        {
            // Invoke runs the rebuild on the UI thread and returns only after it finishes.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                //首先清空datagrid的ScheduledSMSList
                for (int i = scheduledSMSViewModel.ScheduledSMSList.Count - 1; i >= 0; i--)
                {
                    // The list is emptied from the last index down so that removals never shift
                    // the indexes still to be visited.
                    scheduledSMSViewModel.ScheduledSMSList.RemoveAt(i);
                }
                for (int i = 0; i <= list.Count - 1; i++)
                {
                    // Port, Id, Receiver, Content, DeviceId, Sendrate and Sendtime are copied into
                    // new objects with IsSelected false, so grid checkboxes start cleared.
                    scheduledSMSViewModel.ScheduledSMSList.Add(new ScheduledSMSModel()
                    {
                        IsSelected = false,
                        Port = list[i].Port,
                        Id = list[i].Id,
                        Receiver = list[i].Receiver,
                        Content = list[i].Content,
                        DeviceId = list[i].DeviceId,
                        Sendrate = list[i].Sendrate,
                        Sendtime = list[i].Sendtime
                    });
                }
            }));

        }
    }
}
