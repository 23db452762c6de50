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
        /// <summary>
        /// Static and replaced by each new view, so it always refers to the newest form.
        /// </summary>
        public static ChangePasswordViewModel changePasswordViewModel;
        public ChangePasswordView()
        {
            InitializeComponent();

            changePasswordViewModel = new ChangePasswordViewModel();
            DataContext = changePasswordViewModel;
        }

        private void PasswordBox1_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((ChangePasswordViewModel)DataContext).OldPassword.Something = PasswordBox1.Password;
        }

        private void PasswordBox2_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((ChangePasswordViewModel)DataContext).NewPassword1.Something = PasswordBox2.Password;
        }

        private void PasswordBox3_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((ChangePasswordViewModel)DataContext).NewPassword2.Something = PasswordBox3.Password;
        }
    }
}
