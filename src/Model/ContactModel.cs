/*
 * Adds the row Id and an IsSelected flag to the contact form fields; the flag notifies only on a
 * real change, for ticking rows.
 */
namespace BrineRex.Model
{
    public class ContactModel : AddContactModel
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
    }
}
