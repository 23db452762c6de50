/*
 * Keeps a device list loaded from LocalDataAccess and wires add, edit, delete and connect commands
 * for a view. Delete and connect use TCPClientFactory.GetInstance() to stop or start a device's
 * TCP client and record the result as a status string in the local store; the tcpClientFactory
 * field created in the constructor is not used by these handlers. Adding is refused while the list
 * holds any device. As in the contact view, a header checkbox selects every row through
 * IsAllDevicesSelected.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using BrineRex.Common;
using BrineRex.DataAccess;
using BrineRex.Model;
using BrineRex.TCPStack;
using BrineRex.View;

namespace BrineRex.ViewModel
{
    public class DevicesViewModel : NotifyBase
    {
        public TCPClientFactory tcpClientFactory;
        //command
        public CommandBase OpenAddDeviceWindowCommand
        {
            get; set;
        } 

        public CommandBase DeleteDeviceCommand
        {
            get; set;
        }
        public CommandBase OpenEditDeviceWindowCommand
        {
            get; set;
        }
        public CommandBase ConnectDeviceCommand
        {
            get; set;
        }
       

        //model
        private ObservableCollection<DeviceModel> _DeviceList;
        /// <summary>
        /// Only a different collection instance raises the change notification.
        /// </summary>
        public ObservableCollection<DeviceModel> DeviceList
        {
            get { return _DeviceList; }
            set
            {
                if (_DeviceList != value)
                {
                    _DeviceList = value;
                    DoNotify("DeviceList");
                }
            }
        }



        /// <summary>
        /// The distinct IsSelected values decide the state: a single value returns that value,
        /// while an empty list or mixed rows return null. Null set from the view is ignored.
        /// </summary>
        public bool? IsAllDevicesSelected
        {
            get
            {
                var selected = DeviceList.Select(item => item.IsSelected).Distinct().ToList();
                return selected.Count == 1 ? selected.Single() : default(bool?);
            }
            set
            {
                if (value != null)
                {
                    SelectAll((bool)value, DeviceList);
                    DoNotify("IsAllDevicesSelected");
                }
            }
        }

        /// <summary>
        /// Every command's CanExecute returns true. The list is loaded once here, and none of the
        /// handlers below reload it.
        /// </summary>
        public DevicesViewModel()
        {
            tcpClientFactory = new TCPClientFactory();
            OpenAddDeviceWindowCommand = new CommandBase();
            OpenAddDeviceWindowCommand.DoExecute = DoOpenAddDeviceWindow;
            OpenAddDeviceWindowCommand.DoCanExecute = o =>
            {
                return true;
            };
             
            DeleteDeviceCommand = new CommandBase();
            DeleteDeviceCommand.DoExecute = DoDeleteDevice;
            DeleteDeviceCommand.DoCanExecute = o =>
            {
                return true;
            };
            OpenEditDeviceWindowCommand = new CommandBase();
            OpenEditDeviceWindowCommand.DoExecute = DoOpenEditDeviceWindow;
            OpenEditDeviceWindowCommand.DoCanExecute = o =>
            {
                return true;
            };

            ConnectDeviceCommand = new CommandBase();
            ConnectDeviceCommand.DoExecute = DoConnectDevice;
            ConnectDeviceCommand.DoCanExecute = o =>
            {
                return true;
            };

            DeviceList = LocalDataAccess.GetInstance().SyncDeviceInfoToView();






        }

        static void SelectAll(bool select, IEnumerable<DeviceModel> devices)
        {

            foreach (DeviceModel item in devices)
            {
                item.IsSelected = select;
            }
        }




        /// <summary>
        /// 根据是否选中了最上方的复选框
        /// 确认要删除的设备---ObservableCollection DeviceList集合
        /// </summary>

        public void DoDeleteDevice(Object o)
        {
           
           // When every row is selected, each device's client is removed first, then a single
           // DeleteAllDeviceInfo call takes the place of per-row deletes.
           if(IsAllDevicesSelected == true)
            {
                //一起删除TCP客户端 stop
                for (int i = DeviceList.Count - 1; i >= 0; i--)
                {
                    if (DeviceList[i].IsSelected)
                    {
                        TCPClientFactory.GetInstance().RemoveClient(DeviceList[i].DeviceID);
                    }
                }

                LocalDataAccess.GetInstance().DeleteAllDeviceInfo();
            }
            else
            {
                // Otherwise each selected device has its client removed and its record deleted by
                // DeviceID. DeviceList itself is left unchanged.
                for (int i = DeviceList.Count - 1; i >= 0; i--)
                {
                    if (DeviceList[i].IsSelected)
                    {
                        TCPClientFactory.GetInstance().RemoveClient(DeviceList[i].DeviceID);
                        LocalDataAccess.GetInstance().DeleteSelectedDeviceInfo(DeviceList[i].DeviceID);
                    }

                }
            }


        }


        public async void DoOpenAddDeviceWindow(Object o)
        {
            // Adding is refused while DeviceList holds any device, so at most one device can be
            // added from here.
            if (DeviceList.Count >= 1)
            {
                String msg = "Maximimum is 1 Device!";
                new MessageBoxWindow(msg).Show();
                return;
            }

            
            
            AddDeviceView view = new AddDeviceView();
            var result = await DialogHost.Show(view, "RootDialog");
        }
        
        public async void DoOpenEditDeviceWindow(Object o)
        {
            Button btn = (Button)o;
            if(btn != null)
            {
                int deviceID = Convert.ToInt32(btn.Tag);
                EditDeviceView view = new EditDeviceView(deviceID);
                var result = await DialogHost.Show(view, "RootDialog");

            }

            

        }


        /// <summary>
        /// Toggles a connection for the device id held in the Button's Tag. Any status other than
        /// "Connected", including "Connecting", starts a connect: the login text is built from the
        /// stored username and password, the status is set to "Connecting", and AddClient runs on a
        /// thread-pool task that is not awaited. A "Connected" device instead has its client
        /// removed and is marked "Disconnected".
        /// </summary>
        public void DoConnectDevice(Object o)
        {

            Button btn = (Button)o;
            int deviceID = Convert.ToInt32(btn.Tag);
            if (LocalDataAccess.GetInstance().GetDeviceConnectStatusById(deviceID) != "Connected")
            {
                DeviceModel device = LocalDataAccess.GetInstance().GetDeviceInfoById(deviceID);
                // The login block is a series of lines ending in CR LF, followed by an empty line
                // that ends the block.
                string loginInfo = "Action: Login\r\n" +
                    "Username: " + device.AMIUsername + "\r\n" +
                    "Secret: " + device.AMIPassword + "\r\n" +
                    "\r\n";
                // The status is written before the task starts, so the store shows "Connecting"
                // while AddClient runs in the background.
                LocalDataAccess.GetInstance().UpdateDeviceConnectStatus(deviceID, "Connecting");
                Task.Run(() =>
                {
                    TCPClientFactory.GetInstance().AddClient(deviceID, device.DeviceIP, device.DevicePort, loginInfo);
                }).ConfigureAwait(false);
            }
            else if (LocalDataAccess.GetInstance().GetDeviceConnectStatusById(deviceID) == "Connected")
            {
                TCPClientFactory.GetInstance().RemoveClient(deviceID);
                LocalDataAccess.GetInstance().UpdateDeviceConnectStatus(deviceID, "Disconnected");
            }


        }



    }
}
