/*
 * Code-behind that opens the edit-group view for the given group id, handing it to a new view
 * model.
 */
using System.Windows;
using BrineRex.ViewModel;

namespace BrineRex.View
{
    /// <summary>
    /// EditContactsGroupView.xaml 的交互逻辑
    /// </summary>
    public partial class EditContactsGroupView
    {
        public EditContactsGroupView(int groupid)
        {
            InitializeComponent();

            DataContext = new EditContactsGroupViewModel(groupid);
        }
    }
}
