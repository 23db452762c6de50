using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BrineRex.Common;

namespace BrineRex.ViewModel
{
    // PLACEHOLDER: completed by issue 4.
    public class ContactsTreeViewModel : NotifyBase
    {
        public static List<string> SelectedNumberList = new List<string>();
        public static event EventHandler MyPropertyChanged;

        public ContactsTreeViewModel(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public ObservableCollection<ContactsTreeViewModel> Children { get; set; }

        public static ObservableCollection<ContactsTreeViewModel> SetTree(string rootName)
        {
            MyPropertyChanged?.Invoke(null, EventArgs.Empty);
            return new ObservableCollection<ContactsTreeViewModel>();
        }
    }
}
