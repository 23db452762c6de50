/*
 * Holds the typed phone numbers and notifies listeners on every set, even when the value is
 * unchanged.
 */
using BrineRex.Common;

namespace BrineRex.ViewModel
{
    public class PhoneNumberModel : NotifyBase
    {
        private string phoneNumber;
        public string PhoneNumber
        {
            set
            {
                phoneNumber = value;
                DoNotify("PhoneNumber");
            }
            get
            {
                return phoneNumber;

            }
        }
    }
}
