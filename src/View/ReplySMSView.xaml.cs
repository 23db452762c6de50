/*
 * Reply view whose model is built from the given SMS id. Unlike the sibling views, it keeps that
 * model in an instance field.
 */
using System.Windows.Controls;
using BrineRex.ViewModel;

namespace BrineRex.View
{
    /// <summary>
    /// ReplySMSView.xaml 的交互逻辑
    /// </summary>
    public partial class ReplySMSView : UserControl
    {
        public ReplySMSViewModel replySMSViewModel;
        public ReplySMSView(int smsId)
        {
            InitializeComponent();
            replySMSViewModel = new ReplySMSViewModel(smsId);
            this.DataContext = replySMSViewModel;
        }
    }
}
