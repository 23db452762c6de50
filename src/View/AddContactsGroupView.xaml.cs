/*
 * Code-behind that builds the add-contact-group view and binds it to a fresh
 * AddContactsGroupViewModel.
 */
using System.Windows;
using BrineRex.ViewModel;

namespace BrineRex.View
{
    /// <summary>
    /// AddContactsGroupView.xaml 的交互逻辑
    /// </summary>
    public partial class AddContactsGroupView
    {
        public AddContactsGroupView()
        {
            InitializeComponent();

            DataContext = new AddContactsGroupViewModel();
        }
    }
}
