/*
 * Wraps one notifying string so a view model can follow a single field, as the empty dialogs'
 * password boxes do.
 */
using BrineRex.Common;

namespace BrineRex.Model
{
    public class StringModel : NotifyBase
    {
        private string _Text;
        public string Text
        {
            get { return _Text; }
            set
            {
                if (_Text == value) return;
                _Text = value;
                DoNotify("Text");
            }
        }
    }
}
