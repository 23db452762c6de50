/*
 * One saved template with an ID, a Name and a Content. IsSelected, Name and Content raise
 * PropertyChanged only on a real change. EditRepetitiveSMSViewModel listens to this to re-check
 * that Name and Content are both non-empty.
 */
using BrineRex.Common;

namespace BrineRex.Model
{
    public class RepetitiveSMSModel : NotifyBase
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

        /// <summary>
        /// Plain property; changing it raises nothing.
        /// </summary>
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

        private string _Content;
        public string Content
        {
            get { return _Content; }
            set
            {
                if (_Content == value) return;
                _Content = value;
                DoNotify("Content");
            }
        }
    }
}
