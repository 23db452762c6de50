/*
 * Shows the inbox list and ties every instance of this control to one shared, static view model,
 * so the instances and the static sync method all work on the same InSMSList. Opening a tooltip on
 * a message marks it as read in local storage when its State is "false". SyncInSMSFromDatabase
 * replaces the whole list on the UI thread.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using BrineRex.DataAccess;
using BrineRex.Model;
using BrineRex.ViewModel;

namespace BrineRex.View
{
    public partial class InboxView : UserControl
    {
        public static InBoxViewModel inBoxViewModel = new InBoxViewModel();
        public InboxView()
        {
            InitializeComponent();
            this.DataContext = InboxView.inBoxViewModel;
        }

        private void TextBlock_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            TextBlock textBlock = (TextBlock)sender;
            // The TextBlock's Tag must carry the message Id as a boxed int for this unboxing cast
            // to succeed.
            int id = (int)textBlock.Tag;

            for (int i = inBoxViewModel.InSMSList.Count - 1; i >= 0; i--)
            {
                // State is compared as the string "false", not as a bool, so only items stored
                // with exactly that text are updated.
                if (id == inBoxViewModel.InSMSList[i].Id && inBoxViewModel.InSMSList[i].State == "false")
                {
                    LocalDataAccess.GetInstance().UpdateInSMSState(id);
                }
            }
        }

        public static void SyncInSMSFromDatabase(ObservableCollection<InboxSMSModel> list)
        {
            // The bound ObservableCollection has to be changed on the UI thread, and Invoke blocks
            // the calling thread until the whole rebuild is done.
            Application.Current.Dispatcher.Invoke(() =>
            {
                for (int i = inBoxViewModel.InSMSList.Count - 1; i >= 0; i--)
                {
                    inBoxViewModel.InSMSList.RemoveAt(i);
                }

                for (int j = 0; j <= list.Count - 1; j++)
                {
                    // New objects are created instead of reusing the incoming ones, and IsSelected
                    // starts false, so any earlier selection in the view is cleared.
                    inBoxViewModel.InSMSList.Add(new InboxSMSModel
                    {
                        IsSelected = false,
                        Id = list[j].Id,
                        Port = list[j].Port,
                        State = list[j].State,
                        Content = list[j].Content,
                        Sender = list[j].Sender,
                        ReceiveDate = list[j].ReceiveDate
                    });
                }
            });

        }
    }
}
