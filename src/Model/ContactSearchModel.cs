/*
 * Holds the search box text; SearchText raises PropertyChanged only when the text differs, so
 * equal assignments cause no refresh.
 */
using BrineRex.Common;

namespace BrineRex.Model
{
    public class ContactSearchModel : NotifyBase
    {
        private string _SearchText;
        public string SearchText
        {
            get { return _SearchText; }
            set
            {
                if (_SearchText == value) return;
                _SearchText = value;
                DoNotify("SearchText");
            }
        }
    }
}
