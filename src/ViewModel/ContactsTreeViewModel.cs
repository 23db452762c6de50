using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BrineRex.Common;
using BrineRex.DataAccess;
using BrineRex.Model;

namespace BrineRex.ViewModel
{
    /// <summary>
    /// One node of the check-box tree of contacts used to pick receivers: a root, a contact group
    /// or a contact. Checking a node checks its children; a parent shows checked, unchecked or
    /// mixed (null) from its children.
    /// </summary>
    public class ContactsTreeViewModel : NotifyBase
    {
        /// <summary>
        /// Bare phone numbers of the checked contacts, each once, shared by every tree.
        /// </summary>
        public static List<string> SelectedNumberList = new List<string>();

        /// <summary>
        /// Raised on every check change so the Send/Save buttons re-check.
        /// </summary>
        public static event EventHandler MyPropertyChanged;

        private bool? _IsChecked = false;
        private ContactsTreeViewModel parent;
        // Set on contact nodes only: the part inside the parentheses of "name(phone)".
        private string phoneNumber;

        public ContactsTreeViewModel(string name)
        {
            Name = name;
            Children = new ObservableCollection<ContactsTreeViewModel>();
        }

        public string Name { get; set; }

        public ObservableCollection<ContactsTreeViewModel> Children { get; set; }

        public bool? IsChecked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                SetIsChecked(value, true, true);
            }
        }

        /// <summary>
        /// Builds the top level: one root named rootName, a node per contact group, and under each
        /// group its contacts.
        /// </summary>
        public static ObservableCollection<ContactsTreeViewModel> SetTree(string rootName)
        {
            ContactsTreeViewModel root = new ContactsTreeViewModel(rootName);
            foreach (ContactsGroupModel group in LocalDataAccess.GetInstance().GetAllContactGroupsInfo())
            {
                ContactsTreeViewModel groupNode = new ContactsTreeViewModel(group.Name);
                groupNode.parent = root;
                foreach (SelectContactModel contact in LocalDataAccess.GetInstance().GetSelectedContactInfoByGroupId(group.ID))
                {
                    ContactsTreeViewModel contactNode = new ContactsTreeViewModel(contact.Name);
                    contactNode.parent = groupNode;
                    int open = contact.Name.LastIndexOf('(');
                    contactNode.phoneNumber = contact.Name.Substring(open + 1, contact.Name.Length - open - 2);
                    groupNode.Children.Add(contactNode);
                }
                root.Children.Add(groupNode);
            }
            return new ObservableCollection<ContactsTreeViewModel>() { root };
        }

        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (value == _IsChecked)
            {
                return;
            }
            _IsChecked = value;

            if (updateChildren && _IsChecked.HasValue)
            {
                foreach (ContactsTreeViewModel child in Children)
                {
                    child.SetIsChecked(_IsChecked, true, false);
                }
            }

            if (!string.IsNullOrEmpty(phoneNumber))
            {
                if (_IsChecked == true && !SelectedNumberList.Contains(phoneNumber))
                {
                    SelectedNumberList.Add(phoneNumber);
                }
                else if (_IsChecked != true && !GetRoot().HasCheckedNumber(phoneNumber))
                {
                    // The same contact may stay checked in another group.
                    SelectedNumberList.Remove(phoneNumber);
                }
            }

            if (updateParent && parent != null)
            {
                parent.VerifyCheckState();
            }

            DoNotify("IsChecked");
            MyPropertyChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sets a parent's state from its children: all checked, all unchecked, or mixed.
        /// </summary>
        private void VerifyCheckState()
        {
            bool? state = null;
            for (int i = 0; i < Children.Count; i++)
            {
                bool? current = Children[i].IsChecked;
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }
            SetIsChecked(state, false, true);
        }

        private ContactsTreeViewModel GetRoot()
        {
            ContactsTreeViewModel node = this;
            while (node.parent != null)
            {
                node = node.parent;
            }
            return node;
        }

        private bool HasCheckedNumber(string number)
        {
            if (_IsChecked == true && phoneNumber == number)
            {
                return true;
            }
            foreach (ContactsTreeViewModel child in Children)
            {
                if (child.HasCheckedNumber(number))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
