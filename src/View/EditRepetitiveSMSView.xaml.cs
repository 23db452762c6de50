/*
 * Code-behind for editing a repetitive SMS by Id. The newest view model is kept in a static field
 * that other code can reach.
 */
using BrineRex.ViewModel;

namespace BrineRex.View
{
    public partial class EditRepetitiveSMSView
    {
        public static EditRepetitiveSMSViewModel editRepetitiveSMSViewModel;
        public EditRepetitiveSMSView(int Id)
        {
            InitializeComponent();
            
            editRepetitiveSMSViewModel = new EditRepetitiveSMSViewModel(Id);

            DataContext = editRepetitiveSMSViewModel;
        }
    }
}
