/*
 * Shows contact groups through one static view model shared by every instance of this view.
 * SyncContactGroupsFromDatabase replaces that view model's ContactGroupList with copies of the
 * given groups. The replacement runs on the UI thread, so a caller on any thread can push fresh
 * data.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using BrineRex.Model;
using BrineRex.ViewModel;

namespace BrineRex.View
{
    /// <summary>
    /// ContactsGroupView.xaml 的交互逻辑
    /// </summary>
    public partial class ContactsGroupView
    {
        public static ContactsGroupViewModel contactsGroupViewModel = new ContactsGroupViewModel();
        public ContactsGroupView()
        {
            InitializeComponent();
            DataContext = contactsGroupViewModel;
        }

        public static void SyncContactGroupsFromDatabase(ObservableCollection<ContactsGroupModel> list)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Items are removed from the end so the remaining indices stay valid. The
                // collection object itself is kept, so anything bound to it keeps watching the
                // same instance.
                for (int i = contactsGroupViewModel.ContactGroupList.Count - 1; i >= 0; i--)
                {
                    contactsGroupViewModel.ContactGroupList.RemoveAt(i);
                }

                for (int i = 0; i <= list.Count - 1; i++)
                {
                    // Each group is copied into a new model with IsSelected reset to false, so no
                    // earlier selection survives a sync. An empty input leaves the list empty.
                    contactsGroupViewModel.ContactGroupList.Add
                        (
                            new ContactsGroupModel()
                            {
                                IsSelected = false,
                                ID = list[i].ID,
                                Name = list[i].Name,
                                Members = list[i].Members
                            }
                        );
                }
            }));
        }
    }
}
