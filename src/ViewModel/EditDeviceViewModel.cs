/*
 * Backs the edit-device dialog. The constructor copies the stored device into an AddDeviceModel
 * whose changes re-query the save command. Saving is allowed only when all five fields are
 * non-empty. On save, the row is updated, the client for this id is removed and awaited, and the
 * status is set to Connecting. A new client is then added with a login text built from the new
 * credentials before the dialog closes.
 */
using MaterialDesignThemes.Wpf;
using System;
using BrineRex.Common;
using BrineRex.Model;
using BrineRex.DataAccess;

namespace BrineRex.ViewModel
{
    public class EditDeviceViewModel
    {
        public AddDeviceModel editDeviceModel { get; set; }
        public CommandBase EditDeviceCommand { get; set; }
        /// <summary>
        /// Static, so it holds the id from the most recently built instance and is shared by every
        /// instance.
        /// </summary>
        public static int DeviceID;
        public EditDeviceViewModel(int deviceID)
        {
            DeviceID = deviceID;

            DeviceModel deviceInfo = LocalDataAccess.GetInstance().GetDeviceInfoById(deviceID);
            editDeviceModel = new AddDeviceModel
            {
                DeviceName = deviceInfo.DeviceName,
                DeviceIP = deviceInfo.DeviceIP,
                DevicePort = deviceInfo.DevicePort,
                AMIUsername = deviceInfo.AMIUsername,
                AMIPassword = deviceInfo.AMIPassword
            };
            editDeviceModel.PropertyChanged += ReCheckSaveChanged;
            EditDeviceCommand = new CommandBase();
            EditDeviceCommand.DoExecute = DoEditDevice;
            EditDeviceCommand.DoCanExecute = DoCanAddDevice;
        }
        private void ReCheckSaveChanged(object sender, EventArgs e)
        {
            EditDeviceCommand.RaiseCanExecuteChanged();
        }
        public bool DoCanAddDevice(object o)
        {
            if (!string.IsNullOrEmpty(editDeviceModel.AMIUsername) && !string.IsNullOrEmpty(editDeviceModel.AMIPassword)
                && !string.IsNullOrEmpty(editDeviceModel.AMIPassword) && !string.IsNullOrEmpty(editDeviceModel.DeviceIP)
                && !string.IsNullOrEmpty(editDeviceModel.DeviceName) && !string.IsNullOrEmpty(editDeviceModel.DevicePort))
            {
                return true;
            }
            else
                return false;
        }

        public async void DoEditDevice(object o)
        {

            int result = LocalDataAccess.GetInstance().UpdateDeviceInfo(DeviceID, editDeviceModel.DeviceName, editDeviceModel.DeviceIP,
                editDeviceModel.DevicePort, editDeviceModel.AMIUsername, editDeviceModel.AMIPassword);

            // Three header lines each ending in CRLF, then an empty line closing the block; with
            // user "a" and secret "b" the lines read Action: Login, Username: a, Secret: b.
            string logininfo = "Action: Login" + "\r\n" +
                            "Username: " + editDeviceModel.AMIUsername + "\r\n" +
                            "Secret: " + editDeviceModel.AMIPassword + "\r\n" +
                            "\r\n";

            // Awaited so the removal finishes before a client with the same id is added below.
            await TCPStack.TCPClientFactory.GetInstance().RemoveClient(DeviceID); 
            LocalDataAccess.GetInstance().UpdateDeviceConnectStatus(DeviceID, "Connecting");
            TCPStack.TCPClientFactory.GetInstance().AddClient(DeviceID, editDeviceModel.DeviceIP, editDeviceModel.DevicePort, logininfo);

            DialogHost.GetInstance("RootDialog").InternalClose(true);
        }
    }
}
