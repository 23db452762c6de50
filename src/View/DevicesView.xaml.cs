/*
 * Shows devices through one static view model shared by every instance of this view.
 * SyncDeviceFromDatabase replaces the view model's DeviceList with copies of the given devices, on
 * the UI thread and blocking the caller until done.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BrineRex.Model;
using BrineRex.ViewModel;

namespace BrineRex.View
{
    /// <summary>
    /// DevicesView.xaml 的交互逻辑
    /// </summary>
    public partial class DevicesView
    {
        public static DevicesViewModel deviceViewModel = new DevicesViewModel();

        public DevicesView()
        {
            InitializeComponent();

            DataContext = deviceViewModel;
        }

        public static void SyncDeviceFromDatabase(ObservableCollection<DeviceModel> list)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Clearing runs from the last index down, so every RemoveAt index stays valid and
                // the bound collection instance is kept.
                for (int i = deviceViewModel.DeviceList.Count - 1; i >= 0; i--)
                {
                    deviceViewModel.DeviceList.RemoveAt(i);
                }

                // Devices are added from the last input item to the first. For an input of A, B,
                // C, DeviceList ends up as C, B, A. Each copy starts with IsSelected false.
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    deviceViewModel.DeviceList.Add
                    (
                       new DeviceModel()
                       {
                           IsSelected = false, 
                           DeviceName = list[i].DeviceName, 
                           DeviceIP = list[i].DeviceIP,
                           DeviceID = list[i].DeviceID, 
                           DevicePort = list[i].DevicePort,
                           AMIUsername = list[i].AMIUsername,
                           AMIPassword = list[i].AMIPassword,
                           ConnectStatus = list[i].ConnectStatus
                       }
                    );
                }
            }));
        }      
    }
}
