/*
 * Code-behind for the repetitive SMS form; each construction replaces a static view model
 * reference so other code can reach the latest one.
 */
using BrineRex.Model;
using BrineRex.TCPStack;
using BrineRex.ViewModel;

namespace BrineRex.View
{
    /// <summary>
    /// AddRepetitiveSMSView.xaml 的交互逻辑
    /// </summary>
    public partial class AddRepetitiveSMSView
    {
        /// <summary>
        /// Holds only the most recently built view's view model.
        /// </summary>
        public static AddRepetitiveSMSViewModel addRepetitiveSMSViewModel;
        public AddRepetitiveSMSView()
        {
            InitializeComponent();
            addRepetitiveSMSViewModel = new AddRepetitiveSMSViewModel();

            DataContext = addRepetitiveSMSViewModel;
        }
    }
}
