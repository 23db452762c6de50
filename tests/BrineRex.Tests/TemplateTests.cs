using System;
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
            Assert.False(add.AddRepetitiveSMSCommand.CanExecute(null));
            add.repetitiveSMSModel.Content = "Hello";
            Assert.True(add.AddRepetitiveSMSCommand.CanExecute(null));
            (int rows, int id) = db.SaveRepetitiveSMSInfo(add.repetitiveSMSModel.Name, add.repetitiveSMSModel.Content);
            Assert.Equal(1, rows);

            // The newest template is on the last page.
            RepetitiveSMSViewModel list = new RepetitiveSMSViewModel();
            list.DoOpenLastPage(null);
            Assert.Equal("Hello", list.RepetitiveSMSList.Single(t => t.ID == id).Content);
            Assert.Equal(RepetitiveSMSViewModel.totalPageNo + "/" + RepetitiveSMSViewModel.totalPageNo,
                RepetitiveSMSViewModel.changePagemodel.PageSize);

            EditRepetitiveSMSViewModel edit = new EditRepetitiveSMSViewModel(id);
            Assert.Equal(name, edit.repetitiveSMSModel.Name);
            edit.repetitiveSMSModel.Content = "Bye";
            Assert.Equal(1, db.UpdateRepetitiveSMSInfo(edit.repetitiveSMSModel.Name, edit.repetitiveSMSModel.Content, edit.Id));
            list.DoOpenLastPage(null);
            Assert.Equal("Bye", list.RepetitiveSMSList.Single(t => t.ID == id).Content);

            list.RepetitiveSMSList.Single(t => t.ID == id).IsSelected = true;
            list.DoDeleteRepetitiveSMS(null);
            Assert.DoesNotContain(db.GetAllRepetitiveSMSInfo(), t => t.ID == id);
        }
    }
}
