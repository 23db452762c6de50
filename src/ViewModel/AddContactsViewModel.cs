/*
 * Backs the dialog that adds one contact, whose fields live in addContactModel, while GroupList
 * holds every contact group read from the local store. The save command is enabled only when both
 * Name and Phonenumber are filled. On save the contact is written; if a nonzero ID comes back, its
 * group links are written too. The "RootDialog" host is then closed.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using BrineRex.Common;
using BrineRex.DataAccess;
using BrineRex.Model;

namespace BrineRex.ViewModel
{
    public class AddContactsViewModel : NotifyBase
    {
        public AddContactModel addContactModel { get; set; }

        public CommandBase AddContactCommand { get; set; }

        private ObservableCollection<ContactsGroupModel> _GroupList;
        public ObservableCollection<ContactsGroupModel> GroupList
        {
            get { return _GroupList; }
            set
            {
                if (_GroupList != value)
                {
                    _GroupList = value;
                    DoNotify("GroupList");
                }
            }
        }
        public AddContactsViewModel()
        {
            addContactModel = new AddContactModel();
            // Any change to any model property re-runs DoCanAddContact to enable or disable the
            // save button.
            addContactModel.PropertyChanged += ReCheckSaveChanged;
            GroupList = LocalDataAccess.GetInstance().GetAllContactGroupsInfo();
            AddContactCommand = new CommandBase()
            {
                DoExecute = new Action<object>(DoAddContact),
                DoCanExecute = new Func<object, bool>(DoCanAddContact)
            };
        }

        private void ReCheckSaveChanged(object sender, EventArgs e)
        {
            AddContactCommand.RaiseCanExecuteChanged();
        }

        public bool DoCanAddContact(object o)
        {
            if (!string.IsNullOrEmpty(addContactModel.Name) && !string.IsNullOrEmpty(addContactModel.Phonenumber))
            {
                return true;
            }
            else
                return false;
        }

        public void DoAddContact(object o)
        {
            // o must be the clicked Button; it is disabled before anything is written.
            Button btn = (Button)o;
            btn.IsEnabled = false;
            // Optional fields left null or empty are replaced with "", so SaveContactInfo gets
            // non-null strings for them. Name and Phonenumber are left as they are because the
            // can-execute check requires both.
            if (string.IsNullOrEmpty(addContactModel.Code))
                addContactModel.Code = "";
            if (string.IsNullOrEmpty(addContactModel.Company))
                addContactModel.Company = "";
            if (string.IsNullOrEmpty(addContactModel.Position))
                addContactModel.Position = "";
            if (string.IsNullOrEmpty(addContactModel.Email))
                addContactModel.Email = "";
            if (string.IsNullOrEmpty(addContactModel.Address))
                addContactModel.Address = "";
            if (string.IsNullOrEmpty(addContactModel.Remark))
                addContactModel.Remark = "";
            var tup = LocalDataAccess.GetInstance().SaveContactInfo(addContactModel.Name, addContactModel.Code, addContactModel.Company, addContactModel.Position, addContactModel.Email, 
                addContactModel.Address, addContactModel.Remark, addContactModel.Phonenumber);
            // Item2 of the returned pair is read as the new contact's ID, and 0 skips the group
            // links. The dialog closes either way.
            if(tup.Item2!=0)
            {
                LocalDataAccess.GetInstance().SaveGroupingInfoForContact(tup.Item2, GroupList);
            }
            
            DialogHost.GetInstance("RootDialog").InternalClose(true);
        }

    }
}
