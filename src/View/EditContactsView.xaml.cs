/*
 * Code-behind for editing one contact. The contact ID goes to a new EditContactViewModel, and any
 * combo box selection resets the box text.
 */
using System.Windows.Controls;
using BrineRex.ViewModel;

namespace BrineRex.View
{
    /// <summary>
    /// EditContactsView.xaml 的交互逻辑
    /// </summary>
    public partial class EditContactsView : UserControl
    {
        public EditContactsView(int contactID)
        {
            InitializeComponent();
            DataContext = new EditContactViewModel(contactID);
        }
        /// <summary>
        /// The text becomes the fixed "Group" label after every selection change.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            addContactCombobox.Text = "Group";
        }
    }
}
