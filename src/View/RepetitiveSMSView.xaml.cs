/*
 * Shows saved reusable messages. The constructor stores its model in a static field, and the
 * static sync method replaces that model's list with copies of a given list on the UI thread.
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
    /// RepetitiveSMSView.xaml 的交互逻辑
    /// </summary>
    public partial class RepetitiveSMSView : UserControl
    {
        /// <summary>
        /// Set only by the constructor, so a view must be constructed before
        /// SyncRepetitiveSMSFromDatabase runs.
        /// </summary>
        public static RepetitiveSMSViewModel repetitiveSMSViewModel;
        public RepetitiveSMSView()
        {
            InitializeComponent();
            repetitiveSMSViewModel = new RepetitiveSMSViewModel();
            this.DataContext = repetitiveSMSViewModel;
        }

        public static void SyncRepetitiveSMSFromDatabase(ObservableCollection<RepetitiveSMSModel> list)
        {
            // Invoke blocks the caller until the UI thread has rebuilt the bound collection.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                //首先清空datagrid的RepetitiveSMSList
                for (int i = repetitiveSMSViewModel.RepetitiveSMSList.Count - 1; i >= 0; i--)
                {
                    // The list is emptied from the highest index down; for 2 items, index 1 is
                    // removed and then index 0.
                    repetitiveSMSViewModel.RepetitiveSMSList.RemoveAt(i);
                }
                for (int i = 0; i <= list.Count - 1; i++)
                {
                    // Copies ID, Name and Content into new objects with IsSelected false, so no
                    // earlier checkbox state carries over.
                    repetitiveSMSViewModel.RepetitiveSMSList.Add(new RepetitiveSMSModel()
                    {
                        IsSelected = false,
                        ID = list[i].ID,
                        Name = list[i].Name,
                        Content = list[i].Content,
                    });
                }
            }));

        }
    }
}
