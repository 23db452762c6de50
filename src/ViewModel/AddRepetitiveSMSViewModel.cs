using MaterialDesignThemes.Wpf;
using System;
using BrineRex.Common;
using BrineRex.DataAccess;
using BrineRex.Model;


namespace BrineRex.ViewModel
{
    /// <summary>
    /// Dialog for adding a repetitive SMS. Its command is enabled only while both Name and Content
    /// are non-empty.
    /// </summary>
    public class AddRepetitiveSMSViewModel :NotifyBase
    {

        public RepetitiveSMSModel repetitiveSMSModel { get; set; }
        public CommandBase AddRepetitiveSMSCommand { get; set; }

        /// <summary>
        /// ctor to initialize command object
        /// and command hanler
        /// </summary>
        public AddRepetitiveSMSViewModel()
        {
            AddRepetitiveSMSCommand = new CommandBase();
            AddRepetitiveSMSCommand.DoExecute = new Action<object>(DoAddRepetitiveSMS);
            AddRepetitiveSMSCommand.DoCanExecute = new Func<object, bool>(DoCanAddRepetitiveSMS);

            repetitiveSMSModel = new RepetitiveSMSModel();
            // Any property change on the model requeries CanExecute, so the button follows edits
            // to Name and Content.
            repetitiveSMSModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ReCheckSaveChanged);
        }


        #region........handler method for event
        /// <summary>
        /// handler method to revalidate delegate state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReCheckSaveChanged(object sender, EventArgs e)
        {
            AddRepetitiveSMSCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #region........delegate methods for command object

        /// <summary>
        /// delegate method to check whether the command can execute
        /// </summary>
        /// <param name="o"></param>
        public bool DoCanAddRepetitiveSMS(object o)
        {
            // IsNullOrEmpty rejects only null and "", so whitespace-only text counts as filled in.
            if (!string.IsNullOrEmpty(repetitiveSMSModel.Name) && !string.IsNullOrEmpty(repetitiveSMSModel.Content))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// delegate method to execute when command is clicked
        /// </summary>
        /// <param name="o"></param>
        public void DoAddRepetitiveSMS(object o)
        {

            // The dialog closes only after the save returns. If the save throws, the dialog stays
            // open.
            LocalDataAccess.GetInstance().SaveRepetitiveSMSInfo(repetitiveSMSModel.Name, repetitiveSMSModel.Content);
            // to close dialog
            DialogHost.GetInstance("RootDialog").InternalClose(true);
        }


        #endregion

    }
}
