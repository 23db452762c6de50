using System.Windows;
using BrineRex.DataAccess;

namespace BrineRex.View
{
    /// <summary>
    /// Shown by App before the main window; DialogResult true means the user may go on.
    /// </summary>
    public partial class LoginView : Window
    {
        public LoginView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Checks the name and password against the Users table: 1 closes with DialogResult true,
        /// -1 and -2 (database not opened) leave the window open with a message.
        /// </summary>
        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(UserNameTextBox.Text) || string.IsNullOrEmpty(PasswordBox.Password))
            {
                ErrorTextBlock.Text = "Please enter user name and password!";
                return;
            }
            int result = LocalDataAccess.GetInstance().CheckUserInfo(UserNameTextBox.Text, PasswordBox.Password).Item2;
            if (result == 1)
            {
                DialogResult = true;
            }
            else if (result == -1)
            {
                ErrorTextBlock.Text = "Incorrect username or password!";
            }
            else
            {
                ErrorTextBlock.Text = "Could not open the database!";
            }
        }
    }
}
