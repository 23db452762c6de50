/*
 * Holds the fields of the contact form. Name and Phonenumber raise PropertyChanged, and only when
 * the value really changes, so a listener re-checks its save rule on those two alone. The other
 * fields are plain properties that change silently.
 */
using BrineRex.Common;

namespace BrineRex.Model
{
    public class AddContactModel : NotifyBase
    {
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set
            {
                if (_Name == value) return;
                _Name = value;
                DoNotify("Name");
            }
        }

        private string _Phonenumber;
        public string Phonenumber
        {
            get { return _Phonenumber; }
            set
            {
                if (_Phonenumber == value) return;
                _Phonenumber = value;
                DoNotify("Phonenumber");
            }
        }

        /// <summary>
        /// Raises no notification; EditContactViewModel turns a null or empty value here into an
        /// empty string before saving.
        /// </summary>
        public string Code { get; set; }

        public string Company { get; set; }

        public string Position { get; set; }

        public string Email { get; set; }

        public string Address { get; set; }

        public string Remark { get; set; }
    }
}
