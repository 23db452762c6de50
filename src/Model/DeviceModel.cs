/*
 * Adds the stored DeviceID, a text ConnectStatus and a notifying IsSelected flag to the device
 * fields; ConnectStatus changes without notification.
 */
namespace BrineRex.Model
{
    public class DeviceModel : AddDeviceModel
    {
        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                if (_IsSelected == value) return;
                _IsSelected = value;
                DoNotify("IsSelected");
            }
        }

        public int DeviceID { get; set; }

        public string ConnectStatus { get; set; }
    }
}
