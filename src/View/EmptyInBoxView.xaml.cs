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
    /// EmptyInBoxView.xaml 的交互逻辑
    /// </summary>
    public partial class EmptyInBoxView : UserControl
    {
        /// <summary>
        /// Each new view replaces this shared reference with its own model.
        /// </summary>
        public static EmptyInBoxViewModel emptyInBoxViewModel;
        public EmptyInBoxView()
        {
            InitializeComponent();
            emptyInBoxViewModel = new EmptyInBoxViewModel();
            this.DataContext = emptyInBoxViewModel;
        }

        /// <summary>
        /// PasswordBox.Password cannot be data-bound, so it is copied by hand on each change.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((EmptyInBoxViewModel)DataContext).OldPassword.Text = PasswordBox.Password;
        }
    }
}
