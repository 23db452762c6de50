using System.Windows;

namespace BrineRex.View
{
    // PLACEHOLDER: completed by issue 3.
    public partial class LoginView : Window
    {
        public LoginView()
        {
            InitializeComponent();
        }
    }
}
