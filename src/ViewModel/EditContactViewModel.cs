/*
 * Backs the edit-contact dialog. The constructor copies the contact from GetContactInfoById into a
 * new AddContactModel and loads every group with its IsSelected flag for this contact. It also
 * records the groups ticked at that moment. Edits to Name or Phonenumber re-query the save
 * command, which is enabled only while both are non-empty. Saving writes the fields, then the
 * group links, then closes the RootDialog host.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using BrineRex.Common;
using BrineRex.Model;
using BrineRex.DataAccess;

namespace BrineRex.ViewModel
{
    public class EditContactViewModel : NotifyBase
    {
        /// <summary>
        /// Id of the contact being edited; both updates on save use it.
        /// </summary>
        public int contactID { get; set; }
        ObservableCollection<ContactsGroupModel> _GroupList;

        /// <summary>
        /// Groups ticked when the dialog opened. It holds the same objects as GroupList, not
        /// copies, so their IsSelected flags follow later ticks while the list's membership stays
        /// as it was at load time.
        /// </summary>
        public ObservableCollection<ContactsGroupModel> oldGroupList;
        public ObservableCollection<ContactsGroupModel> GroupList
        {
            get { return _GroupList; }
            set
            {
                if(_GroupList != value)
                {
                    _GroupList = value;
                    DoNotify("GroupList");
                }
            }
        }

        public AddContactModel addContactModel { get; set; }
        public CommandBase EditContactCommand { get; set; }
        public EditContactViewModel(int contactId)
        {
            this.contactID = contactId;

            ContactModel contactInfo = LocalDataAccess.GetInstance().GetContactInfoById(contactId);
            addContactModel = new AddContactModel {
                Name = contactInfo.Name,
                Phonenumber = contactInfo.Phonenumber,
                Code = contactInfo.Code,
                Address = contactInfo.Address,
                Email = contactInfo.Email,
                Company = contactInfo.Company,
                Position = contactInfo.Position,
                Remark = contactInfo.Remark
            };
            // CommandBase only re-queries when told, so without this the button would keep the
            // enabled state it had when the dialog opened.
            addContactModel.PropertyChanged += ReCheckSaveChanged;
            GroupList = LocalDataAccess.GetInstance().SyncContactsAndContactGroupsInfoToView(contactId);
            oldGroupList = new ObservableCollection<ContactsGroupModel>();
            foreach (ContactsGroupModel group in GroupList)
            {
                if (group.IsSelected)
                {
                    oldGroupList.Add(group);
                }
            }
            EditContactCommand = new CommandBase();
            EditContactCommand.DoExecute = DoEditContact;
            EditContactCommand.DoCanExecute = DoCanAddContact;
        }
        private void ReCheckSaveChanged(object sender, EventArgs e)
        {
            EditContactCommand.RaiseCanExecuteChanged();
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

        public void DoEditContact(object o)
        {

            int result;

            // Optional fields left null or empty are sent as empty strings, so UpdateContactInfo
            // never gets null for them; for example, a Remark of null is saved as "".
            if (String.IsNullOrEmpty(addContactModel.Code)) addContactModel.Code = "";
            if (String.IsNullOrEmpty(addContactModel.Company)) addContactModel.Company = "";
            if (String.IsNullOrEmpty(addContactModel.Position)) addContactModel.Position = "";
            if (String.IsNullOrEmpty(addContactModel.Email)) addContactModel.Email = "";
            if (String.IsNullOrEmpty(addContactModel.Address)) addContactModel.Address = "";
            if (String.IsNullOrEmpty(addContactModel.Remark)) addContactModel.Remark = "";

            result = LocalDataAccess.GetInstance().UpdateContactInfo(contactID, 
                addContactModel.Name, addContactModel.Code, addContactModel.Company,
                addContactModel.Position, addContactModel.Email,addContactModel.Address, 
                addContactModel.Remark, addContactModel.Phonenumber);

            // Runs after the field update and receives both the current group list and the
            // load-time ticked list.
            LocalDataAccess.GetInstance().UpdateContactsAndContactGroupInfo(contactID, GroupList, oldGroupList);


            // The command parameter must be the Button itself; any other type throws
            // InvalidCastException here, after both updates are already written. Disabling the
            // button blocks further clicks before the dialog closes.
            var btn = (Button)o;
            btn.IsEnabled = false;
            DialogHost.GetInstance("RootDialog").InternalClose(true);
        }


    }
}
