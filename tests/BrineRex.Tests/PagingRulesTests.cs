/*
 * Tests paging and list limits against the shared database, with nine rows to a page. The paging
 * test drives ContactsGroupViewModel, whose page number, page count and page model are static, so
 * the value read after each command is the state that command left. Every test marks its rows with
 * a GUID tag, port or id, reads back only those rows, and deletes them where it cleans up.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using BrineRex.DataAccess;
using BrineRex.Model;
using BrineRex.ViewModel;
using Xunit;

namespace BrineRex.Tests
{
    [Collection("Database")]
    public class PagingRulesTests
    {
        [Fact]
        public void PagingStopsAtTheFirstAndLastPageAndIgnoresAnOutOfRangeGoto()
        {
            LocalDataAccess db = LocalDataAccess.GetInstance();
            string tag = "p" + Guid.NewGuid().ToString("N");
            // Ten new groups at nine per page always reach a second page. The ids string collects
            // their ids in the "(a,b,...)" form that the bulk delete takes.
            string ids = "(" + string.Join(",", Enumerable.Range(0, 10).Select(i => db.SaveContactGroupInfo(tag + i).Item2)) + ")";
            ContactsGroupViewModel vm = new ContactsGroupViewModel();
            int last = ContactsGroupViewModel.totalPageNo;
            Assert.True(last >= 2);

            vm.DoOpenFirstPage(null);
            // Moving back from page 1 stays on page 1.
            vm.DoOpenPreviousPage(null);
            Assert.Equal(1, ContactsGroupViewModel.currentPageNo);
            // PageSize holds "current/total", so this is "1/2" when there are two pages.
            Assert.Equal("1/" + last, ContactsGroupViewModel.changePagemodel.PageSize);
            Assert.Equal(9, vm.ContactGroupList.Count);
            vm.DoOpenNextPage(null);
            Assert.Equal(2, ContactsGroupViewModel.currentPageNo);

            vm.DoOpenLastPage(null);
            vm.DoOpenNextPage(null);
            Assert.Equal(last, ContactsGroupViewModel.currentPageNo);
            Assert.Equal(last + "/" + last, ContactsGroupViewModel.changePagemodel.PageSize);
            // The newest group is on the last page. That page holds at most nine rows and the ten
            // new groups are the newest, so every row on it is one of them. The delete below
            // therefore removes only test rows.
            Assert.Contains(vm.ContactGroupList, g => g.Name == tag + 9);
            ObservableCollection<ContactsGroupModel> lastPage = vm.ContactGroupList;

            // The values tried are zero, one past the last page, and text that is not a number.
            foreach (string page in new[] { "0", (last + 1).ToString(), "x" })
            {
                ContactsGroupViewModel.changePagemodel.GotoPage = page;
                vm.DoOpenGotoPage(null);
                Assert.Equal(last, ContactsGroupViewModel.currentPageNo);
                // Assert.Same checks that the list object was not replaced, so a refused goto
                // loads nothing.
                Assert.Same(lastPage, vm.ContactGroupList);
            }
            ContactsGroupViewModel.changePagemodel.GotoPage = "1";
            vm.DoOpenGotoPage(null);
            Assert.Equal(1, ContactsGroupViewModel.currentPageNo);
            Assert.Equal(9, vm.ContactGroupList.Count);

            // Deleting the whole last page leaves the current page on the new last page.
            vm.DoOpenLastPage(null);
            vm.IsAllDevicesSelected = true;
            vm.DoDeleteContactGroup(null);
            Assert.Equal(last - 1, ContactsGroupViewModel.currentPageNo);
            // Removes the groups that are left. The ids of groups that are already deleted are
            // still in the list.
            db.DeleteSomeSelectedContactGroupInfo(ids);
        }

        [Fact]
        public void PagesHoldNineRowsAndTheCountRoundsUp()
        {
            LocalDataAccess db = LocalDataAccess.GetInstance();
            string port = "1-" + Guid.NewGuid().ToString("N");
            DateTime from = DateTime.Now.AddDays(-1);
            DateTime to = DateTime.Now.AddDays(1);
            // Ten messages share a unique port, and the search filters on that port. Deleting the
            // tenth leaves nine, which must count as exactly one page.
            int[] ids = Enumerable.Range(0, 10).Select(i => db.SaveInSMSInfo(port, "4001", "m" + i, "false", DateTime.Now).Item2).ToArray();
            db.DeleteSomeSelectedSMSInfo("(" + ids[9] + ")");

            var page1 = db.SearchInSMSInfoToView(1, out int pages, out int total, null, from, to, port, null);
            Assert.Equal(9, total);
            Assert.Equal(1, pages);
            Assert.Equal(ids.Take(9), page1.Select(s => s.Id));
            // Page 2 of a one-page result is empty, not clamped to page 1.
            Assert.Empty(db.SearchInSMSInfoToView(2, out pages, out total, null, from, to, port, null));

            int tenth = db.SaveInSMSInfo(port, "4001", "m10", "false", DateTime.Now).Item2;
            Assert.Equal(ids.Take(9), db.SearchInSMSInfoToView(1, out pages, out total, null, from, to, port, null).Select(s => s.Id));
            // Ten rows round up to two pages: ceiling of 10 / 9 = 2. Page 1 keeps the first nine
            // in insert order, and page 2 holds only the new row.
            Assert.Equal(2, pages);
            Assert.Equal(new[] { tenth }, db.SearchInSMSInfoToView(2, out pages, out total, null, from, to, port, null).Select(s => s.Id));
            // Page 0 returns nothing.
            Assert.Empty(db.SearchInSMSInfoToView(0, out pages, out total, null, from, to, port, null));
        }

        [Fact]
        public void ImportStopsAtOneThousandContacts()
        {
            LocalDataAccess db = LocalDataAccess.GetInstance();
            string tag = "i" + Guid.NewGuid().ToString("N");
            // Room is whatever is left below the 1000-contact limit. For example, 990 existing
            // contacts leave room 10, so the list holds 15 contacts and only 10 are expected to be
            // saved.
            int room = 1000 - db.GetAllContactInfo().Count;
            ObservableCollection<ContactModel> list = new ObservableCollection<ContactModel>();
            for (int i = 0; i < room + 5; i++)
            {
                list.Add(new ContactModel { Name = tag, Phonenumber = i.ToString(), Code = "", Company = "", Position = "", Email = "", Address = "", Remark = "" });
            }
            try
            {
                Assert.Equal(room, db.SaveManyContactInfo(list));
                Assert.Equal(1000, db.GetAllContactInfo().Count);
                // Once the store is at the limit, a second import saves nothing and returns -9.
                Assert.Equal(-9, db.SaveManyContactInfo(list));
                Assert.Equal(1000, db.GetAllContactInfo().Count);
            }
            finally
            {
                // Cleanup finds the imported contacts by the tag they share as their name, because
                // SaveManyContactInfo returns a count and not ids.
                db.DeleteSomeSelectedContactInfo("(" + string.Join(",", db.GetAllContactInfo().Where(c => c.Name == tag).Select(c => c.Id)) + ")");
            }
        }

        [Fact]
        public void BulkDeleteRefusesAnIdListThatIsNotOnlyIds()
        {
            LocalDataAccess db = LocalDataAccess.GetInstance();
            int id = db.SaveRepetitiveSMSInfo("ids", "keep me").Item2;
            // Each of these refused strings is something other than a parenthesised list of ids
            // only. Each one must return -1 and leave the row in place.
            Assert.Equal(-1, db.DeleteSomeSelectedRepetitiveSMSInfo("3;drop"));
            Assert.Equal(-1, db.DeleteSomeSelectedRepetitiveSMSInfo("(" + id + ");select 1"));
            Assert.Equal(-1, db.DeleteSomeSelectedRepetitiveSMSInfo(""));
            Assert.Equal(-1, db.DeleteSomeSelectedRepetitiveSMSInfo("(,)"));
            Assert.Contains(db.GetAllRepetitiveSMSInfo(), t => t.ID == id);
            // Spaces inside the parentheses are accepted, and the call returns the one row
            // deleted.
            Assert.Equal(1, db.DeleteSomeSelectedRepetitiveSMSInfo("( " + id + " )"));
            Assert.DoesNotContain(db.GetAllRepetitiveSMSInfo(), t => t.ID == id);
        }
    }
}
