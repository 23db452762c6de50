/*
 * Two end-to-end tests drive the contact and contact-group view models against the fixture's
 * copied database. They make the save calls the commands' handlers would make, but without
 * dialogs, and check membership counts through GetAllContactGroupsInfo. Every name is prefixed
 * with a fresh GUID tag, so rows left by other tests in the same database never match these
 * searches. Each test deletes the contacts and groups it created at its end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BrineRex.DataAccess;
using BrineRex.Model;
using BrineRex.ViewModel;
using Xunit;

namespace BrineRex.Tests
{
    [Collection("Database")]
    public class ContactTests
    {
        /// <summary>
        /// Single throws if the group ID is missing or appears twice, so a wrong ID fails the test
        /// with an exception rather than a count.
        /// </summary>
        private static int Members(int groupId)
        {
            return LocalDataAccess.GetInstance().GetAllContactGroupsInfo().Single(g => g.ID == groupId).Members;
        }

        [Fact]
        public void ContactIsSavedEditedSearchedImportedAndDeletedWithItsGroups()
        {
            LocalDataAccess db = LocalDataAccess.GetInstance();
            // The tag is a letter plus 32 hex digits, unique per run; the contact searches below
            // match on it.
            string tag = "c" + Guid.NewGuid().ToString("N");
            int g1 = db.SaveContactGroupInfo(tag + "g1").Item2;
            int g2 = db.SaveContactGroupInfo(tag + "g2").Item2;

            // As DoAddContact: save the contact, then its checked groups.
            AddContactsViewModel add = new AddContactsViewModel();
            add.addContactModel.Name = tag + "Ann";
            // A name alone leaves the command disabled; the next assertion shows that adding the
            // phone number enables it.
            Assert.False(add.AddContactCommand.CanExecute(null));
            add.addContactModel.Phonenumber = "5551001";
            Assert.True(add.AddContactCommand.CanExecute(null));
            add.GroupList.Single(g => g.ID == g1).IsSelected = true;
            add.GroupList.Single(g => g.ID == g2).IsSelected = true;
            // The six empty strings fill the other contact fields; Item2 of the returned tuple is
            // the new row's ID.
            int id = db.SaveContactInfo(add.addContactModel.Name, "", "", "", "", "", "", add.addContactModel.Phonenumber).Item2;
            // Both groups were checked, so two grouping rows are expected.
            Assert.Equal(2, db.SaveGroupingInfoForContact(id, add.GroupList));
            Assert.Equal(1, Members(g1));
            Assert.Equal(1, Members(g2));

            // As DoEditContact: new fields, and the contact leaves g1 but stays in g2.
            EditContactViewModel edit = new EditContactViewModel(id);
            Assert.Equal("5551001", edit.addContactModel.Phonenumber);
            // oldGroupList holds the groups as loaded, in ID order. The update compares it with
            // the edited GroupList, so unchecking g1 should remove only that membership.
            Assert.Equal(new[] { g1, g2 }, edit.oldGroupList.Select(g => g.ID));
            edit.GroupList.Single(g => g.ID == g1).IsSelected = false;
            // 1 is the count of updated rows.
            Assert.Equal(1, db.UpdateContactInfo(id, tag + "Bob", "", "ACME", "", "", "", "", "5552002"));
            db.UpdateContactsAndContactGroupInfo(id, edit.GroupList, edit.oldGroupList);
            Assert.Equal(0, Members(g1));
            Assert.Equal(1, Members(g2));
            Assert.Equal(new[] { id }, db.GetSelectedContactInfoByGroupId(g2).Select(c => c.Id));
            Assert.Equal("ACME", db.GetContactInfoById(id).Company);

            // The Excel import hands its rows to SaveManyContactInfo.
            ObservableCollection<ContactModel> imported = new ObservableCollection<ContactModel>();
            foreach (string phone in new[] { "5553003", "5554004" })
            {
                imported.Add(new ContactModel { Name = tag + phone, Phonenumber = phone, Code = "", Company = "", Position = "", Email = "", Address = "", Remark = "" });
            }
            // A row that fails to insert fails the whole import and leaves the next one free to run.
            Assert.Equal(-1, db.SaveManyContactInfo(new ObservableCollection<ContactModel> { imported[0], new ContactModel { Name = tag } }));
            Assert.Equal(2, db.SaveManyContactInfo(imported));

            ContactsViewModel contacts = new ContactsViewModel();
            ContactsViewModel.contactSearchModel.SearchText = tag;
            contacts.DoSearchContact(null);
            // Results come back in save order, and TotalNo is a string.
            Assert.Equal(new[] { tag + "Bob", tag + "5553003", tag + "5554004" }, contacts.ContactList.Select(c => c.Name));
            Assert.Equal(new[] { "5552002", "5553003", "5554004" }, contacts.ContactList.Select(c => c.Phonenumber));
            Assert.Equal("3", ContactsViewModel.changePagemodel.TotalNo);
            // The search text is also matched against phone numbers.
            ContactsViewModel.contactSearchModel.SearchText = "5552002";
            contacts.DoSearchContact(null);
            Assert.Equal(new[] { id }, contacts.ContactList.Select(c => c.Id));

            // Deleting the selected contact also takes it out of its group.
            ContactsViewModel.contactSearchModel.SearchText = tag;
            contacts.DoSearchContact(null);
            // Index 0 is the edited contact, the first in the order checked above.
            contacts.ContactList[0].IsSelected = true;
            contacts.DoDeleteContact(null);
            Assert.Equal(0, Members(g2));
            contacts.DoSearchContact(null);
            Assert.Equal(new[] { tag + "5553003", tag + "5554004" }, contacts.ContactList.Select(c => c.Name));
            // Selecting all marks every contact on the shown page, here the two imported ones.
            contacts.IsAllDevicesSelected = true;
            contacts.DoDeleteContact(null);
            contacts.DoSearchContact(null);
            Assert.Empty(contacts.ContactList);
            // The ID list is passed as one parenthesised, comma-separated string.
            db.DeleteSomeSelectedContactGroupInfo("(" + g1 + "," + g2 + ")");
        }

        [Fact]
        public void GroupIsSavedWithMembersEditedAndDeleted()
        {
            LocalDataAccess db = LocalDataAccess.GetInstance();
            string tag = "g" + Guid.NewGuid().ToString("N");
            int c1 = db.SaveContactInfo(tag + "A", "", "", "", "", "", "", "111").Item2;
            int c2 = db.SaveContactInfo(tag + "B", "", "", "", "", "", "", "222").Item2;

            // As DoAddContactsGroup: the group, then the contacts moved to the right.
            AddContactsGroupViewModel add = new AddContactsGroupViewModel();
            Assert.False(add.AddContactsGroupCommand.CanExecute(null));
            add.addContactsGroupModel.Name = tag;
            Assert.True(add.AddContactsGroupCommand.CanExecute(null));
            // In SelectedContactsList, names are shown as "Name(phone)".
            add.DoMoveToRight(add.UnSelectedContactsList.Where(c => c.Id == c1 || c.Id == c2).ToList());
            Assert.Equal(new[] { tag + "A(111)", tag + "B(222)" }, add.SelectedContactsList.Select(c => c.Name).OrderBy(n => n));
            Assert.DoesNotContain(add.UnSelectedContactsList, c => c.Id == c1);
            // Another group shares the last page, so only the selected one goes.
            if (db.GetAllContactGroupsInfo().Count % 9 == 0)
            {
                db.SaveContactGroupInfo(tag + "pad");
            }
            (int rows, int group) = db.SaveContactGroupInfo(add.addContactsGroupModel.Name);
            Assert.Equal(1, rows);
            Assert.Equal(2, db.SaveGroupingInfo(group, add.SelectedContactsList));
            Assert.Equal(2, Members(group));

            // As the edit dialog's save: rename, and c1 moved back to the left.
            EditContactsGroupViewModel edit = new EditContactsGroupViewModel(group);
            Assert.Equal(tag, edit.addContactsGroupModel.Name);
            Assert.Equal(new[] { c1, c2 }, edit.SelectedContactsList.Select(c => c.Id));
            Assert.DoesNotContain(edit.UnSelectedContactsList, c => c.Id == c1 || c.Id == c2);
            edit.DoMoveToLeft(edit.SelectedContactsList.Where(c => c.Id == c1).ToList());
            edit.addContactsGroupModel.Name = tag + "x";
            Assert.Equal(1, db.UpdateContactGroupInfo(edit.addContactsGroupModel.Name, group));
            // Saving the shorter list is expected to replace the group's memberships, not add to
            // them, since the count drops to 1.
            db.SaveGroupingInfo(group, edit.SelectedContactsList);
            Assert.Equal(1, Members(group));
            Assert.Equal(new[] { c2 }, db.GetSelectedContactInfoByGroupId(group).Select(c => c.Id));
            Assert.Contains(db.GetUnselectedContactInfoByGroupId(group), c => c.Id == c1);

            ContactsGroupViewModel groups = new ContactsGroupViewModel();
            // The new group has the highest ID, so it is expected on the last page.
            groups.DoOpenLastPage(null);
            Assert.Equal(tag + "x", groups.ContactGroupList.Single(g => g.ID == group).Name);
            groups.ContactGroupList.Single(g => g.ID == group).IsSelected = true;
            List<int> page = groups.ContactGroupList.Select(g => g.ID).ToList();
            groups.DoDeleteContactGroup(null);
            // Every other group that was on that page must still exist, in the same order.
            Assert.Equal(page.Where(i => i != group), db.GetAllContactGroupsInfo().Select(g => g.ID).Where(page.Contains));
            // Deleting the group also leaves it with no members.
            Assert.Empty(db.GetSelectedContactInfoByGroupId(group));
            db.DeleteSomeSelectedContactInfo("(" + c1 + "," + c2 + ")");
        }
    }
}
