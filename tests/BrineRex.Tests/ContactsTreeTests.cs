/*
 * One test builds the contact tree under "Family" from two uniquely named groups that share a
 * contact. It checks the static SelectedNumberList and the static MyPropertyChanged event as whole
 * groups and then a single contact are checked. Because both are static, the test clears the list
 * and removes its handler so no state passes to other tests.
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
    public class ContactsTreeTests
    {
        /// <summary>
        /// SaveGroupingInfo is given models with only Id set.
        /// </summary>
        private static int SaveGroup(string name, params int[] contactIds)
        {
            int groupId = LocalDataAccess.GetInstance().SaveContactGroupInfo(name).Item2;
            LocalDataAccess.GetInstance().SaveGroupingInfo(groupId, new ObservableCollection<SelectContactModel>(contactIds.Select(id => new SelectContactModel { Id = id })));
            return groupId;
        }

        [Fact]
        public void CheckingGroupsFillsTheNumbersOnceAndOneContactMakesTheGroupMixed()
        {
            string tag = Guid.NewGuid().ToString("N");
            // These contact names are not tagged, so they may repeat across tests; the test finds
            // them only under its own tagged groups.
            int ann = LocalDataAccess.GetInstance().SaveContactInfo("Ann", "", "", "", "", "", "", "5551").Item2;
            int bob = LocalDataAccess.GetInstance().SaveContactInfo("Bob", "", "", "", "", "", "", "5552").Item2;
            SaveGroup("A" + tag, ann, bob);
            SaveGroup("B" + tag, ann);
            ContactsTreeViewModel.SelectedNumberList.Clear();
            int changes = 0;
            EventHandler count = (s, e) => changes++;
            ContactsTreeViewModel.MyPropertyChanged += count;

            ContactsTreeViewModel root = ContactsTreeViewModel.SetTree("Family").Single();
            ContactsTreeViewModel groupA = root.Children.Single(g => g.Name == "A" + tag);
            ContactsTreeViewModel groupB = root.Children.Single(g => g.Name == "B" + tag);
            Assert.Equal(new[] { "Ann(5551)", "Bob(5552)" }, groupA.Children.Select(c => c.Name));

            groupA.IsChecked = true;
            groupB.IsChecked = true;
            Assert.All(groupA.Children, c => Assert.True(c.IsChecked));
            // The shared contact's number is in both checked groups but is listed once.
            Assert.Equal(new[] { "5551", "5552" }, ContactsTreeViewModel.SelectedNumberList.OrderBy(n => n));
            Assert.True(changes > 0);

            groupA.IsChecked = false;
            // The shared number stays listed because group B is still checked.
            Assert.Equal(new[] { "5551" }, ContactsTreeViewModel.SelectedNumberList);
            groupB.IsChecked = false;
            Assert.Empty(ContactsTreeViewModel.SelectedNumberList);

            groupA.Children[1].IsChecked = true;
            // Null is the mixed state: one of two children checked makes the group mixed, and that
            // reaches the root as well.
            Assert.Null(groupA.IsChecked);
            Assert.Null(root.IsChecked);
            Assert.Equal(new[] { "5552" }, ContactsTreeViewModel.SelectedNumberList);
            ContactsTreeViewModel.MyPropertyChanged -= count;
            ContactsTreeViewModel.SelectedNumberList.Clear();
        }
    }
}
