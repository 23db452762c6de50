/*
 * Backs the dialog that registers a device. addDeviceModel holds the device name, IP, port and AMI
 * credentials, and the save command is enabled only when all of these are non-empty. Saving writes
 * them to the local store and closes the "RootDialog" host.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Windows.Controls;
using BrineRex.Common;
using BrineRex.DataAccess;
using BrineRex.Model;
using BrineRex.View;

namespace BrineRex.ViewModel
{
    /// <summary>
    /// Does not derive from NotifyBase; only its model raises change notifications.
    /// </summary>
    public class AddDeviceViewModel
    {
        public AddDeviceModel addDeviceModel { get; set; }

        public CommandBase AddDeviceCommand { get; set; }
        public AddDeviceViewModel()
        {
            addDeviceModel = new AddDeviceModel();
            // Any property change on the model re-queries DoCanAddDevice.
            addDeviceModel.PropertyChanged += ReCheckSaveChanged;
            AddDeviceCommand = new CommandBase()
            {
                DoExecute = new Action<object>(DoAddDevice),
                DoCanExecute = new Func<object, bool>(DoCanAddDevice)
            };
        }

        private void ReCheckSaveChanged(object sender, EventArgs e)
        {
            AddDeviceCommand.RaiseCanExecuteChanged();
        }

        public bool DoCanAddDevice(object o)
        {
            if (!string.IsNullOrEmpty(addDeviceModel.AMIUsername) && !string.IsNullOrEmpty(addDeviceModel.AMIPassword) && !string.IsNullOrEmpty(addDeviceModel.AMIPassword)
                && !string.IsNullOrEmpty(addDeviceModel.DeviceIP) && !string.IsNullOrEmpty(addDeviceModel.DeviceName) && !string.IsNullOrEmpty(addDeviceModel.DevicePort)
                )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void DoAddDevice(object o)
        {
            
            // IP and port are passed as the strings typed, and the dialog closes whatever
            // SaveDeviceInfo returns.
            var tup = LocalDataAccess.GetInstance().SaveDeviceInfo(addDeviceModel.DeviceName, addDeviceModel.DeviceIP, addDeviceModel.DevicePort, addDeviceModel.AMIUsername, addDeviceModel.AMIPassword);
            
            DialogHost.GetInstance("RootDialog").InternalClose(true);
        }

    }
}
