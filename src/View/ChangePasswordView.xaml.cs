/*
 * Code-behind for the change-password form. It binds a new view model, kept in a static field, and
 * copies each password box's text into it on every edit.
 */
using System.Windows;
using System.Windows.Controls;
using BrineRex.ViewModel;

namespace BrineRex.View
{
    /// <summary>
    /// ChangePasswordView.xaml 的交互逻辑
    /// </summary>
    public partial class ChangePasswordView
    {
        public static ChangePasswordViewModel changePasswordViewModel;
        public ChangePasswordView()
        {
            InitializeComponent();

            changePasswordViewModel = new ChangePasswordViewModel();
            DataContext = changePasswordViewModel;
        }

        /// <summary>
        /// PasswordBox.Password cannot be data-bound, so each change is pushed by hand into the
        /// matching view model field. The same pattern is used for the two boxes below.
        /// </summary>
        private void OldPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((ChangePasswordViewModel)DataContext).OldPassword.Text = OldPasswordBox.Password;
        }

        private void NewPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((ChangePasswordViewModel)DataContext).NewPassword1.Text = NewPasswordBox.Password;
        }

        private void RepeatNewPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((ChangePasswordViewModel)DataContext).NewPassword2.Text = RepeatNewPasswordBox.Password;
        }
    }
}
