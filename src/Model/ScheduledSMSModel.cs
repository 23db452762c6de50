/*
 * One scheduled-message row. Only IsSelected notifies; Port, Receiver, Content, DeviceId, Sendrate
 * and Sendtime are all strings, so rates and times are held as text and nothing here checks their
 * form.
 */
using BrineRex.Common;

namespace BrineRex.Model
{
    public class ScheduledSMSModel : NotifyBase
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

        public int Id { get; set; }

        public string Port { get; set; }

        public string Receiver { get; set; }

        public string Content { get; set; }

        public string DeviceId { get; set; }

        public string Sendrate { get; set; }

        public string Sendtime { get; set; }
    }
}
