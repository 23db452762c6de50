using System;
using System.Windows;
using System.Windows.Controls;
using BrineRex.Model;
using BrineRex.ViewModel;
using BrineRex.TCPStack;

namespace BrineRex.View
{
    /// <summary>
    /// SendSMSView.xaml 的交互逻辑
    /// </summary>
    public partial class SendSMSView : UserControl
    {
        /// <summary>
        /// Initialized when the type loads, so the static span sync can reach this model before any
        /// view is constructed.
        /// </summary>
        public static SendSMSViewModel sendSMSViewModel = new SendSMSViewModel();
        public SendSMSView()
        {
            InitializeComponent();
            this.DataContext = sendSMSViewModel;
            OnlineDeviceComBox.ItemsSource = sendSMSViewModel.OnlineSpansList;
            // RepetitiveSMSList and contactTree are static members of SendSMSViewModel, reached
            // through the type rather than the instance.
            RepetitiveSMSComBox.ItemsSource = SendSMSViewModel.RepetitiveSMSList;
            RepetitiveSMSComBox.DisplayMemberPath = "Name";
            RepetitiveSMSComBox.SelectedValuePath = "Content";
            // Countries are shown by CountryName with CountryCode as the selected value; send
            // rates are shown by RateName with Rate as the value.
            CountryCodeComBox.ItemsSource = sendSMSViewModel.countryCodeList;
            CountryCodeComBox.DisplayMemberPath = "CountryName";
            CountryCodeComBox.SelectedValuePath = "CountryCode";
            SendRateComBox.ItemsSource = sendSMSViewModel.sendRateList;
            SendRateComBox.DisplayMemberPath = "RateName";
            SendRateComBox.SelectedValuePath = "Rate";
            // Rebuilds the shared contact tree from SetTree("Family") on every construction and
            // binds its top-level children to the tree view.
            SendSMSViewModel.contactTree.Children = ContactsTreeViewModel.SetTree("Family");
            contactTreeView.ItemsSource = SendSMSViewModel.contactTree.Children;
            // The static change event calls the shared model's ReCheckSendChanged; one handler is
            // added for each view constructed.
            ContactsTreeViewModel.MyPropertyChanged += sendSMSViewModel.ReCheckSendChanged;
            //确保sms发送页面刚启动的时候没有存储任何复选框选择的信息
            ContactsTreeViewModel.SelectedNumberList.Clear();
        }
        /// <summary>
        /// 为SMS发送界面的主线程进行通道列表的实时更新
        /// </summary>
        public static void SyncSpansListFromTCPFactory()
        {
            // Returns without touching the UI when no model exists.
            if (sendSMSViewModel == null) return;
            // Invoke runs the refresh on the UI thread so that the bound OnlineSpansList can be
            // changed there.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // After clearing, every span of every client is appended in dictionary order; for
                // example, clients with 2 and 3 spans give 5 entries.
                sendSMSViewModel.OnlineSpansList.Clear();
                foreach (var item in TCPClientFactory.GetInstance().TCPClientDictionary)
                {
                    foreach (var span in item.Value.spanList)
                    {
                        sendSMSViewModel.OnlineSpansList.Add(span);
                    }
                }
            }));
        }
    }
}
