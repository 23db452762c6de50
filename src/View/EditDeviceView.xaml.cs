/*
 * Code-behind that opens the edit-device view, passing the device ID to a new EditDeviceViewModel.
 */
using System.Windows.Controls;
using BrineRex.ViewModel;

namespace BrineRex.View
{
    /// <summary>
    /// EditDeviceView.xaml 的交互逻辑
    /// </summary>
    public partial class EditDeviceView : UserControl
    {
        public EditDeviceView(int deviceID)
        {
            InitializeComponent();

            DataContext = new EditDeviceViewModel(deviceID);
        }
    }
}
