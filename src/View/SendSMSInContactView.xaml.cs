/*
 * Send-message view for one contact. It builds its model from the given name-and-number text,
 * publishes the model statically and binds the device list and the saved-message list into two
 * combo boxes.
 */
using System.Windows.Controls;
using BrineRex.ViewModel;

namespace BrineRex.View
{
    /// <summary>
    /// SendSMSInContactView.xaml 的交互逻辑
    /// </summary>
    public partial class SendSMSInContactView : UserControl
    {
        public static SendSMSInContactViewModel sendSMSInContactViewModel;
        public SendSMSInContactView(string nameAndPhonenumber)
        {
            InitializeComponent();
            sendSMSInContactViewModel = new SendSMSInContactViewModel(nameAndPhonenumber);
            this.DataContext = sendSMSInContactViewModel;
            OnlineDeviceComBox.ItemsSource = sendSMSInContactViewModel.OnlineSpansList;
            RepetitiveSMSComBox.ItemsSource = sendSMSInContactViewModel.RepetitiveSMSList;
            // Saved messages are listed by Name, and selecting one yields its Content as
            // SelectedValue.
            RepetitiveSMSComBox.DisplayMemberPath = "Name";
            RepetitiveSMSComBox.SelectedValuePath = "Content";
        }
    }
}
