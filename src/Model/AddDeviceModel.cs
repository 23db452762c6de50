/*
 * Holds the five text fields of the device form, each raising PropertyChanged under its own name
 * only when the value changes. All are strings, DevicePort included, so nothing here checks for a
 * number. EditDeviceViewModel enables its save command only while every field is non-empty.
 */
using BrineRex.Common;

namespace BrineRex.Model
{
    public class AddDeviceModel : NotifyBase
    {
        private string _DeviceName;
        public string DeviceName
        {
            get { return _DeviceName; }
            set
            {
                if (_DeviceName == value) return;
                _DeviceName = value;
                DoNotify("DeviceName");
            }
        }

        private string _DeviceIP;
        public string DeviceIP
        {
            get { return _DeviceIP; }
            set
            {
                if (_DeviceIP == value) return;
                _DeviceIP = value;
                DoNotify("DeviceIP");
            }
        }

        /// <summary>
        /// Kept as text and passed on as it is to UpdateDeviceInfo and AddClient.
        /// </summary>
        private string _DevicePort;
        public string DevicePort
        {
            get { return _DevicePort; }
            set
            {
                if (_DevicePort == value) return;
                _DevicePort = value;
                DoNotify("DevicePort");
            }
        }

        private string _AMIUsername;
        public string AMIUsername
        {
            get { return _AMIUsername; }
            set
            {
                if (_AMIUsername == value) return;
                _AMIUsername = value;
                DoNotify("AMIUsername");
            }
        }

        /// <summary>
        /// Held as plain text and copied into the login text built by EditDeviceViewModel.
        /// </summary>
        private string _AMIPassword;
        public string AMIPassword
        {
            get { return _AMIPassword; }
            set
            {
                if (_AMIPassword == value) return;
                _AMIPassword = value;
                DoNotify("AMIPassword");
            }
        }
    }
}
