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
    /// EmptyOutBoxView.xaml 的交互逻辑
    /// </summary>
    public partial class EmptyOutBoxView : UserControl
    {
        /// <summary>
        /// Each new view replaces this shared reference with its own model.
        /// </summary>
        public static EmptyOutBoxViewModel emptyOutBoxViewModel;
        public EmptyOutBoxView()
        {
            InitializeComponent();
            emptyOutBoxViewModel = new EmptyOutBoxViewModel();
            this.DataContext = emptyOutBoxViewModel;
        }

        /// <summary>
        /// PasswordBox.Password cannot be data-bound, so it is copied by hand on each change.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((EmptyOutBoxViewModel)DataContext).OldPassword.Text = PasswordBox.Password;
        }
    }
}
