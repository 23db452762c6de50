/*
 * One received-message row: IsSelected notifies on change so ticks show in a list, while Id, Port,
 * Sender, Content, State and ReceiveDate change without notification.
 */
using BrineRex.Common;

namespace BrineRex.Model
{
    public class InboxSMSModel : NotifyBase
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

        public string Sender { get; set; }

        public string Content { get; set; }

        public string State { get; set; }

        public string ReceiveDate { get; set; }
    }
}
