/*
 * Shows contacts through one static view model shared by every instance of this view.
 * SyncContactFromDatabase swaps the view model's ContactList contents for copies of the given
 * contacts. The swap runs synchronously on the UI thread, so callers on background threads can
 * refresh the view.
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
    /// ContactsView.xaml 的交互逻辑
    /// </summary>
    public partial class ContactsView : UserControl
    {
        public static ContactsViewModel contactsViewModel = new ContactsViewModel();
        public ContactsView()
        {
            InitializeComponent();
            DataContext = contactsViewModel;
        }

        public static void SyncContactFromDatabase(ObservableCollection<ContactModel> list)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Entries are cleared from the last index down, which keeps each RemoveAt index in
                // range and keeps the same collection instance bound to the view.
                for (int i = contactsViewModel.ContactList.Count - 1; i >= 0; i--)
                {
                    contactsViewModel.ContactList.RemoveAt(i);
                }

                for (int i = 0; i <= list.Count - 1; i++)
                {
                    // Every field is copied into a new ContactModel with IsSelected forced to
                    // false, so the view never shares model objects with the input list. Input
                    // order is kept.
                    contactsViewModel.ContactList.Add
                        (
                            new ContactModel()
                            {
                                IsSelected = false, 
                                Id = list[i].Id, 
                                Name = list[i].Name, 
                                Phonenumber = list[i].Phonenumber,
                                Code = list[i].Code, 
                                Address = list[i].Address, 
                                Email = list[i].Email, 
                                Company = list[i].Company,
                                Position = list[i].Position,
                                Remark = list[i].Remark
                            }
                        );
                }
            }));
        }
    }
}
