/*
 * Backs the dialog that edits an existing contact group. The group's name is loaded into
 * addContactsGroupModel, its members into SelectedContactsList and all other contacts into
 * UnSelectedContactsList, each looked up by groupId. The move commands only change these in-memory
 * lists. AddContactsGroupCommand is enabled while the name is non-empty; it updates the name,
 * passes the right-hand list to SaveGroupingInfo and closes the "RootDialog" host.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using BrineRex.Common;
using BrineRex.DataAccess;
using BrineRex.Model;

namespace BrineRex.ViewModel
{
    public class EditContactsGroupViewModel : NotifyBase
    {
        public AddContactsGroupModel addContactsGroupModel { get; set; }
        public CommandBase AddContactsGroupCommand { get; set; }
        public CommandBase MoveContactsToRightCommand { get; set; }
        public CommandBase MoveContactsToLeftCommand { get; set; }
        public CommandBase MoveAllContactsToRightCommand { get; set; }
        public CommandBase MoveAllContactsToLeftCommand { get; set; }

        private ObservableCollection<SelectContactModel> _SelectedContactsList;
        public ObservableCollection<SelectContactModel> SelectedContactsList
        {
            get { return _SelectedContactsList; }
            set
            {
                if (_SelectedContactsList != value)
                {
                    _SelectedContactsList = value;
                    DoNotify("SelectedContactsList");
                }
            }
        }
        private ObservableCollection<SelectContactModel> _UnSelectedContactsList;
        public ObservableCollection<SelectContactModel> UnSelectedContactsList
        {
            get { return _UnSelectedContactsList; }
            set
            {
                if (_UnSelectedContactsList != value)
                {
                    _UnSelectedContactsList = value;
                    DoNotify("UnSelectedContactsList");
                }
            }
        }
        /// <summary>
        /// ID of the group being edited, fixed at construction and used by both the name update and
        /// the membership save.
        /// </summary>
        int groupId;
        public EditContactsGroupViewModel(int groupid)
        {
            groupId = groupid;
            addContactsGroupModel = LocalDataAccess.GetInstance().GetContactGroupInfoById(groupid);
            // Any later change to the model re-queries DoCanAddContactsGroup, so clearing the name
            // disables saving.
            addContactsGroupModel.PropertyChanged += ReCheckSaveChanged;
            AddContactsGroupCommand = new CommandBase()
            {
                DoExecute = new Action<object>(DoAddContactsGroup),
                DoCanExecute = new Func<object, bool>(DoCanAddContactsGroup)
            };
            MoveContactsToRightCommand = new CommandBase()
            {
                DoExecute = new Action<object>(DoMoveToRight),
                DoCanExecute = new Func<object, bool>((o) =>
                {
                    return true;
                })
            };
            MoveContactsToLeftCommand = new CommandBase()
            {
                DoExecute = new Action<object>(DoMoveToLeft),
                DoCanExecute = new Func<object, bool>((o) =>
                {
                    return true;
                })
            };
            MoveAllContactsToRightCommand = new CommandBase()
            {
                DoExecute = new Action<object>(DoMoveAllToRight),
                DoCanExecute = new Func<object, bool>((o) =>
                {
                    return true;
                })
            };
            MoveAllContactsToLeftCommand = new CommandBase()
            {
                DoExecute = new Action<object>(DoMoveAllToLeft),
                DoCanExecute = new Func<object, bool>((o) =>
                {
                    return true;
                })
            };
            // The two lists come from separate queries for groupid: members go on the right and
            // the rest on the left.
            SelectedContactsList = LocalDataAccess.GetInstance().GetSelectedContactInfoByGroupId(groupid);
            UnSelectedContactsList = LocalDataAccess.GetInstance().GetUnselectedContactInfoByGroupId(groupid);
        }

        private void ReCheckSaveChanged(object sender, EventArgs e)
        {
            AddContactsGroupCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Enabled while Name is neither null nor empty.
        /// </summary>
        public bool DoCanAddContactsGroup(object o)
        {
            if (!string.IsNullOrEmpty(addContactsGroupModel.Name))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Moves the contacts in o, an IList of SelectContactModel, from left to right; any other
        /// element type throws on the cast.
        /// </summary>
        public void DoMoveToRight(object o)
        {
            IList items = (IList)o;
            var collection = items.Cast<SelectContactModel>();
            // Cast is lazy, so Count and ElementAt re-read o each time. Going from the last index
            // down keeps the other indices valid if removing an item from the left list also
            // removes it from o.
            for (int i = collection.Count() - 1; i >= 0; i--)
            {
                SelectedContactsList.Add(collection.ElementAt(i));
                UnSelectedContactsList.Remove(collection.ElementAt(i));
            }
        }

        /// <summary>
        /// Every left-hand item is copied to the right before the left list is cleared, so neither
        /// list changes while it is being enumerated.
        /// </summary>
        public void DoMoveAllToRight(object o)
        {
            foreach (var s in UnSelectedContactsList)
            {
                SelectedContactsList.Add(s);
            }
            UnSelectedContactsList.Clear();
        }
        public void DoMoveAllToLeft(object o)
        {
            foreach (var s in SelectedContactsList)
            {
                UnSelectedContactsList.Add(s);
            }
            SelectedContactsList.Clear();
        }

        /// <summary>
        /// Mirror of DoMoveToRight: the items in o return to the left list, walked from the last
        /// index down.
        /// </summary>
        public void DoMoveToLeft(object o)
        {
            IList items = (IList)o;
            var collection = items.Cast<SelectContactModel>();
            for (int i = collection.Count() - 1; i >= 0; i--)
            {
                UnSelectedContactsList.Add(collection.ElementAt(i));
                SelectedContactsList.Remove(collection.ElementAt(i));
            }
        }

        /// <summary>
        /// UpdateContactGroupInfo returning 1 counts as success; anything else leaves the dialog
        /// open with the membership unsaved.
        /// </summary>
        public void DoAddContactsGroup(object o)
        {
            int recode = LocalDataAccess.GetInstance().UpdateContactGroupInfo(addContactsGroupModel.Name, groupId);
            if (recode == 1)
            {
                // Unlike the add dialog, membership is saved even when the right-hand list is
                // empty.
                LocalDataAccess.GetInstance().SaveGroupingInfo(groupId, SelectedContactsList);
                // o must be the clicked Button; disabling it keeps that button from firing the
                // save again before the dialog closes.
                Button btn = (Button)o;
                btn.IsEnabled = false;
                DialogHost.GetInstance("RootDialog").InternalClose(true);
            }

        }
    }
}
