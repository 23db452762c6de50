/*
 * One test takes a device through the add, edit and list view models, making the LocalDataAccess
 * calls directly where the command handlers would open dialogs. The device name carries a GUID, so
 * lookups by name or ID cannot hit rows from other tests. Both devices the test creates are
 * deleted by its end.
 */
using System;
using System.Linq;
using BrineRex.DataAccess;
using BrineRex.ViewModel;
using Xunit;

namespace BrineRex.Tests
{
    [Collection("Database")]
    public class DeviceTests
    {
        [Fact]
        public void DeviceIsSavedEditedShownAndDeleted()
        {
            LocalDataAccess db = LocalDataAccess.GetInstance();
            string name = "dev" + Guid.NewGuid().ToString("N");

            // Save stays disabled while any field is empty.
            AddDeviceViewModel add = new AddDeviceViewModel();
            add.addDeviceModel.DeviceName = name;
            add.addDeviceModel.DeviceIP = "127.0.0.1";
            add.addDeviceModel.DevicePort = "5038";
            add.addDeviceModel.AMIUsername = "admin";
            // Four fields are filled but the password is still empty, so the command stays
            // disabled.
            Assert.False(add.AddDeviceCommand.CanExecute(null));
            add.addDeviceModel.AMIPassword = "secret";
            Assert.True(add.AddDeviceCommand.CanExecute(null));

            // What DoAddDevice saves, without its dialog.
            (int rows, int id) = db.SaveDeviceInfo(add.addDeviceModel.DeviceName, add.addDeviceModel.DeviceIP,
                add.addDeviceModel.DevicePort, add.addDeviceModel.AMIUsername, add.addDeviceModel.AMIPassword);
            Assert.Equal(1, rows);
            var shown = db.SyncDeviceInfoToView().Single(d => d.DeviceID == id);
            Assert.Equal(name, shown.DeviceName);
            Assert.Equal("5038", shown.DevicePort);
            // A new device is shown as Disconnected, and the port is stored as a string.
            Assert.Equal("Disconnected", shown.ConnectStatus);

            // The edit dialog loads the stored fields; the update keeps the status.
            EditDeviceViewModel edit = new EditDeviceViewModel(id);
            Assert.Equal("secret", edit.editDeviceModel.AMIPassword);
            // The status is changed before the field update, so the next checks can show that
            // UpdateDeviceInfo leaves ConnectStatus as it was.
            db.UpdateDeviceConnectStatus(id, "Timeout");
            Assert.Equal(1, db.UpdateDeviceInfo(id, name + "x", "127.0.0.2", "5039", "admin", "secret2"));
            shown = db.SyncDeviceInfoToView().Single(d => d.DeviceID == id);
            Assert.Equal(name + "x", shown.DeviceName);
            Assert.Equal("127.0.0.2", shown.DeviceIP);
            Assert.Equal("secret2", shown.AMIPassword);
            Assert.Equal("Timeout", shown.ConnectStatus);

            // The list removes the selected device only.
            (int otherRows, int otherId) = db.SaveDeviceInfo("other" + name, "127.0.0.3", "5038", "a", "b");
            DevicesViewModel devices = new DevicesViewModel();
            devices.DeviceList.Single(d => d.DeviceID == id).IsSelected = true;
            devices.DoDeleteDevice(null);
            Assert.DoesNotContain(db.SyncDeviceInfoToView(), d => d.DeviceID == id);
            Assert.Contains(db.SyncDeviceInfoToView(), d => d.DeviceID == otherId);
            db.DeleteSelectedDeviceInfo(otherId);
        }
    }
}
