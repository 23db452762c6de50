/*
 * Holds a group's ID and Name; only Name raises PropertyChanged, and only on a real change, so
 * assigning an equal value stays silent.
 */
using BrineRex.Common;

namespace BrineRex.Model
{
    public class AddContactsGroupModel : NotifyBase
    {
        public int ID { get; set; }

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
    }
}
