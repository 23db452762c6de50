/*
 * Tests a template's round trip through the add, list, edit and delete view models on the shared
 * database, at nine rows per page. The new template is found on the last page of
 * RepetitiveSMSViewModel. It is edited through the store with the values loaded by
 * EditRepetitiveSMSViewModel, then deleted by selecting it. The test checks that the other rows on
 * its page survive the delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrineRex.DataAccess;
using BrineRex.ViewModel;
using Xunit;

namespace BrineRex.Tests
{
    [Collection("Database")]
    public class TemplateTests
    {
        [Fact]
        public void TemplateIsSavedPagedEditedAndDeleted()
        {
            LocalDataAccess db = LocalDataAccess.GetInstance();
            string name = "tpl" + Guid.NewGuid().ToString("N");

            AddRepetitiveSMSViewModel add = new AddRepetitiveSMSViewModel();
            add.repetitiveSMSModel.Name = name;
            // A name alone is not enough; content is required as well.
            Assert.False(add.AddRepetitiveSMSCommand.CanExecute(null));
            add.repetitiveSMSModel.Content = "Hello";
            Assert.True(add.AddRepetitiveSMSCommand.CanExecute(null));
            // Another template shares the last page, so only the selected one goes.
            if (db.GetAllRepetitiveSMSInfo().Count % 9 == 0)
            {
                // At a multiple of nine the new template would start a page alone. For example,
                // with 18 templates it would be the 19th, alone on page 3, where deleting it would
                // empty the page. The pad row makes it share that page.
                db.SaveRepetitiveSMSInfo(name + "pad", "pad");
            }
            (int rows, int id) = db.SaveRepetitiveSMSInfo(add.repetitiveSMSModel.Name, add.repetitiveSMSModel.Content);
            Assert.Equal(1, rows);

            // The newest template is on the last page.
            RepetitiveSMSViewModel list = new RepetitiveSMSViewModel();
            list.DoOpenLastPage(null);
            Assert.Equal("Hello", list.RepetitiveSMSList.Single(t => t.ID == id).Content);
            // PageSize shows "current/total", so on the last page both numbers match.
            Assert.Equal(RepetitiveSMSViewModel.totalPageNo + "/" + RepetitiveSMSViewModel.totalPageNo,
                RepetitiveSMSViewModel.changePagemodel.PageSize);

            // The constructor loads the template by id, which gives its stored name.
            EditRepetitiveSMSViewModel edit = new EditRepetitiveSMSViewModel(id);
            Assert.Equal(name, edit.repetitiveSMSModel.Name);
            edit.repetitiveSMSModel.Content = "Bye";
            Assert.Equal(1, db.UpdateRepetitiveSMSInfo(edit.repetitiveSMSModel.Name, edit.repetitiveSMSModel.Content, edit.Id));
            list.DoOpenLastPage(null);
            Assert.Equal("Bye", list.RepetitiveSMSList.Single(t => t.ID == id).Content);

            list.RepetitiveSMSList.Single(t => t.ID == id).IsSelected = true;
            // The page's ids are recorded before the delete, so the survivors can be compared with
            // them afterwards.
            List<int> page = list.RepetitiveSMSList.Select(t => t.ID).ToList();
            list.DoDeleteRepetitiveSMS(null);
            // Restricting all stored ids to this page's ids shows that only the selected template
            // was removed and that the others keep their order.
            Assert.Equal(page.Where(i => i != id), db.GetAllRepetitiveSMSInfo().Select(t => t.ID).Where(page.Contains));
        }
    }
}
