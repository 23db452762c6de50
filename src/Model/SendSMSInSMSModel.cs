/*
 * Holds the message text; SMSContent raises PropertyChanged only when the new text differs, and
 * SMSModel derives from it unchanged.
 */
using BrineRex.Common;

namespace BrineRex.Model
{
    public class SendSMSInSMSModel : NotifyBase
    {
        private string _SMSContent;
        public string SMSContent
        {
            get { return _SMSContent; }
            set
            {
                if (_SMSContent == value) return;
                _SMSContent = value;
                DoNotify("SMSContent");
            }
        }
    }
}
