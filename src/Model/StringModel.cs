using BrineRex.Common;

namespace BrineRex.Model
{
    public class StringModel : NotifyBase
    {
        private string _Something;
        public string Something
        {
            get { return _Something; }
            set
            {
                if (_Something == value) return;
                _Something = value;
                DoNotify("Something");
            }
        }
    }
}
