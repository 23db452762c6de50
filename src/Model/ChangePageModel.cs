/*
 * Holds the paging fields as text: page size, total count and the page to jump to. Each raises
 * PropertyChanged under its own name only when the value changes, so a bound view refreshes just
 * the field that moved.
 */
using BrineRex.Common;

namespace BrineRex.Model
{
    public class ChangePageModel : NotifyBase
    {
        private string _PageSize;
        public string PageSize
        {
            get { return _PageSize; }
            set
            {
                if (_PageSize == value) return;
                _PageSize = value;
                DoNotify("PageSize");
            }
        }

        private string _TotalNo;
        public string TotalNo
        {
            get { return _TotalNo; }
            set
            {
                if (_TotalNo == value) return;
                _TotalNo = value;
                DoNotify("TotalNo");
            }
        }

        /// <summary>
        /// Held as typed; nothing here checks that it is a number or within range.
        /// </summary>
        private string _GotoPage;
        public string GotoPage
        {
            get { return _GotoPage; }
            set
            {
                if (_GotoPage == value) return;
                _GotoPage = value;
                DoNotify("GotoPage");
            }
        }
    }
}
