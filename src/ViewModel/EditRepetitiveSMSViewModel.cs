/*
 * Backs the dialog that edits a saved repetitive message. The model comes from
 * GetRepetitiveSMSInfoById, and changes to its Name or Content re-query the save command, which is
 * enabled only while both are non-empty. Saving writes Name and Content back under the
 * constructor's Id and closes the RootDialog host.
 */
using MaterialDesignThemes.Wpf;
using System;
using BrineRex.Common;
using BrineRex.Model;
using BrineRex.DataAccess;

namespace BrineRex.ViewModel
{
    public class EditRepetitiveSMSViewModel : NotifyBase
    {
        public int Id;
        public CommandBase AddRepetitiveSMSCommand { get; set; }
        public RepetitiveSMSModel repetitiveSMSModel { get; set; }

        public EditRepetitiveSMSViewModel(int Id)
        {
            AddRepetitiveSMSCommand = new CommandBase();
            AddRepetitiveSMSCommand.DoExecute = DoAddRepetitiveSMS;
            AddRepetitiveSMSCommand.DoCanExecute = DoCanAddRepetitiveSMS;
            this.Id = Id;
            repetitiveSMSModel = new RepetitiveSMSModel();

            repetitiveSMSModel = LocalDataAccess.GetInstance().GetRepetitiveSMSInfoById(this.Id);
            // Hooked after the load so it listens to the object the form actually edits.
            repetitiveSMSModel.PropertyChanged += ReCheckSaveChanged;
        }

        private void ReCheckSaveChanged(object sender, EventArgs e)
        {
            AddRepetitiveSMSCommand.RaiseCanExecuteChanged();
        }
        public bool DoCanAddRepetitiveSMS(object o)
        {
            if (!string.IsNullOrEmpty(repetitiveSMSModel.Name) && !string.IsNullOrEmpty(repetitiveSMSModel.Content) )
            {
                return true;
            }
            else
                return false;
        }

        public void DoAddRepetitiveSMS(object o)
        {
            // Uses the Id given to the constructor, not the ID on the model.
            LocalDataAccess.GetInstance().UpdateRepetitiveSMSInfo(repetitiveSMSModel.Name, repetitiveSMSModel.Content,Id);
            DialogHost.GetInstance("RootDialog").InternalClose(true);
        }
    }
}
