/*
 * Code-behind that creates this view's model, publishes it in a static field and copies the
 * password box text into the model's OldPassword whenever it changes.
 */
using System.Windows;
using System.Windows.Controls;
using BrineRex.ViewModel;

namespace BrineRex.View
{
    /// <summary>
    /// EmptyContactView.xaml 的交互逻辑
    /// </summary>
    public partial class EmptyContactView : UserControl
    {
        /// <summary>
        /// Each new view replaces this shared reference with its own model.
        /// </summary>
        public static EmptyContactViewModel emptyContactViewModel;
        public EmptyContactView()
        {
            InitializeComponent();
            emptyContactViewModel = new EmptyContactViewModel();
            this.DataContext = emptyContactViewModel;
        }

        /// <summary>
        /// PasswordBox.Password cannot be data-bound, so it is copied by hand on each change.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((EmptyContactViewModel)DataContext).OldPassword.Text = PasswordBox.Password;
        }
    }
}
