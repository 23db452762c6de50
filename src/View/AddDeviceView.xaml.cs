/*
 * Code-behind that builds the add-device view and binds it to a new AddDeviceViewModel.
 */
using System.Windows.Controls;
using BrineRex.ViewModel;

namespace BrineRex.View
{
    /// <summary>
    /// AddDeviceView.xaml 的交互逻辑
    /// </summary>
    public partial class AddDeviceView : UserControl
    {
        public AddDeviceView()
        {
            InitializeComponent();
            DataContext = new AddDeviceViewModel();
        }
    }
}
