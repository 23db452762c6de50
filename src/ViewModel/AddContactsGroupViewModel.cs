/*
 * Backs a dialog that creates a contact group. A name is typed into addContactsGroupModel, and
 * contacts are moved between UnSelectedContactsList on the left, loaded from the local store, and
 * SelectedContactsList on the right, which starts empty. The four move commands change only these
 * two in-memory lists, and nothing is stored until AddContactsGroupCommand runs. Saving writes the
 * group first, then uses the ID it returns to write the chosen members, and then closes the
 * "RootDialog" host.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using BrineRex.Common;
using BrineRex.DataAccess;
using BrineRex.Model;

namespace BrineRex.ViewModel
{
    public class AddContactsGroupViewModel : NotifyBase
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
        public AddContactsGroupViewModel()
        {
            addContactsGroupModel = new AddContactsGroupModel();
            // Any PropertyChanged on the model, whatever the property, makes the save command
            // re-query DoCanAddContactsGroup, so the button enables as soon as a name is typed.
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
            // A new group has no members, so every contact starts on the left.
            SelectedContactsList = new ObservableCollection<SelectContactModel>();
            UnSelectedContactsList = LocalDataAccess.GetInstance().GetAllSelectContactInfo();
        }

        private void ReCheckSaveChanged(object sender, EventArgs e)
        {
            AddContactsGroupCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Saving is allowed only when Name is neither null nor empty; a name of spaces only still
        /// passes.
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
        /// Moves the contacts in o, a non-generic IList of SelectContactModel, from the left list
        /// to the right; any other element type throws on the cast.
        /// </summary>
        public void DoMoveToRight(object o)
        {
            IList items = (IList)o;
            var collection = items.Cast<SelectContactModel>();
            // Cast is lazy, so Count and ElementAt re-read o on each call. Walking from the last
            // index down keeps the remaining indices valid if removing an item from the left list
            // also drops it from o. An empty o skips the loop.
            for (int i = collection.Count() - 1; i >= 0; i--)
            {
                SelectedContactsList.Add(collection.ElementAt(i));
                UnSelectedContactsList.Remove(collection.ElementAt(i));
            }
        }

        /// <summary>
        /// The foreach reads the left list while adding to the right one, so neither collection
        /// changes during its own enumeration; the left list is cleared only afterwards.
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
        /// Mirror of DoMoveToRight: the items in o go back to the left list, walked from the last
        /// index down for the same reason.
        /// </summary>
        public void DoMoveToLeft(object o)
        {
            IList items = (IList)o;
            var collection = items.Cast<SelectContactModel>();
            for (int i = collection.Count()-1; i >= 0; i--)
            {
                UnSelectedContactsList.Add(collection.ElementAt(i));
                SelectedContactsList.Remove(collection.ElementAt(i));
            }
           
        }

        /// <summary>
        /// SaveContactGroupInfo returns a pair. Item1 equal to 1 counts as success, and Item2 is
        /// the new group's ID, used to link the members. Any other Item1 leaves the dialog open and
        /// does nothing else.
        /// </summary>
        public void DoAddContactsGroup(object o)
        {
            var s = LocalDataAccess.GetInstance().SaveContactGroupInfo(addContactsGroupModel.Name);
            if(s.Item1 == 1)
            {
                // Members are written only when at least one contact was moved to the right.
                if (SelectedContactsList.Count > 0)
                    LocalDataAccess.GetInstance().SaveGroupingInfo(s.Item2, SelectedContactsList);
                // o must be the clicked Button; disabling it keeps that button from firing the
                // save again before the dialog closes.
                Button btn = (Button)o;
                btn.IsEnabled = false;
                // Closes the dialog host registered as "RootDialog", with true as its result.
                DialogHost.GetInstance("RootDialog").InternalClose(true);
            }
            
        }
    }
}
