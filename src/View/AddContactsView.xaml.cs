/*
 * Code-behind for the add-contact view; each instance gets its own new AddContactsViewModel, and
 * any combo box selection resets the combo box text.
 */
using System.Windows;
using System.Windows.Controls;
using BrineRex.ViewModel;

namespace BrineRex.View
{
    /// <summary>
    /// AddContactsView.xaml 的交互逻辑
    /// </summary>
    public partial class AddContactsView : UserControl
    {
        public AddContactsView()
        {
            InitializeComponent();
            DataContext = new AddContactsViewModel();
        }

        /// <summary>
        /// Whatever item is chosen, the combo box text is set back to the fixed label "Group".
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            addContactCombobox.Text = "Group";
        }
    }
}
