/*
 * Sends a reply to one received SMS. The constructor loads that message by id, and the reply
 * command stays disabled until ReplySMSContent is non-empty. On send, the text is UTF-8 encoded
 * into percent-escaped hex and combined with the port number and the sender, optionally prefixed
 * with +, into a smscommand request. That request goes to TCPClientFactory with the device id, and
 * the RootDialog closes once the send completes.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Windows;

using BrineRex.Common;
using BrineRex.DataAccess;
using BrineRex.Model;
using BrineRex.TCPStack;
using BrineRex.View;

using MaterialDesignThemes.Wpf;

namespace BrineRex.ViewModel
{
    public class ReplySMSViewModel : NotifyBase
    {
        private bool _AddPlusIsChecked;
        private string _ReplySMSContent;
        public bool AddPlusIsChecked
        {
            get { return _AddPlusIsChecked; }
            set
            {
                if (_AddPlusIsChecked == value) return;
                _AddPlusIsChecked = value;

                DoNotify("AddPlusIsChecked");
            }
        }



        public InboxSMSModel inboxSMSModel { get; set; }
        public string ReplySMSContent
        {
            get { return _ReplySMSContent; }
            set
            {
                if (_ReplySMSContent == value) return;
                _ReplySMSContent = value;

                DoNotify("ReplySMSContent");
            }
        }

        public CommandBase ReplySMSCommand { get; set; }

        public ReplySMSViewModel(int smsId)
        {
            AddPlusIsChecked = false;

            inboxSMSModel = new InboxSMSModel();
            inboxSMSModel = LocalDataAccess.GetInstance().GetInSMSById(smsId);


            ReplySMSCommand = new CommandBase();
            ReplySMSCommand.DoExecute = new Action<object>(DoReplySMS);
            ReplySMSCommand.DoCanExecute = DoCanReplySMS;

            // Any property change re-queries DoCanReplySMS, so typing content enables the reply
            // command.
            PropertyChanged += ReCheckSendChanged;

        }

        public void ReCheckSendChanged(object sender, EventArgs e)
        {
            ReplySMSCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// 字符串转16进制函数
        /// </summary>
        /// <param name="strInput">字符串</param>
        /// <param name="encoding">字符串编码(比如,GB2312，Unicode等等)</param>
        /// <returns>
        /// 转换后的16进制字符串
        /// </returns>
        private static string ConvertStringToHex(string strInput, Encoding encoding)
        {
            var bytes = encoding.GetBytes(strInput);

            // BitConverter gives dash-separated pairs such as 48-69, and removing the dashes
            // leaves 4869.
            return BitConverter.ToString(bytes).Replace("-", string.Empty);
        }

        public async void DoReplySMS(Object o)
        {
            string hexString = string.Empty;

            string originalString = ReplySMSContent;

            originalString = ConvertStringToHex(originalString, Encoding.UTF8);

            // Each byte is two hex digits, so the loop steps by two and prefixes each pair with %;
            // for example, Hi becomes %48%69.
            for (var i = 0; i < originalString.Length; i += 2)
            {
                var item = originalString.Substring(i, 2);

                item = "%" + item;
                hexString += item;
            }
            var plus = string.Empty;
            if (AddPlusIsChecked) plus = "+";

            int deviceId = 0;
            int port = 0;
            // Port is read as device-port, so 2-5 gives deviceId 2 and port 5. A part that does
            // not parse stays 0, and strArray[1] requires at least two parts.
            string[] strArray = inboxSMSModel.Port.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
            int.TryParse(strArray[0], out deviceId);
            int.TryParse(strArray[1], out port);

            // The port number and the optionally +-prefixed sender go into the command text,
            // followed by the escaped content in quotes.
            var SMSCommand = $"Action: smscommand\r\ncommand: gsm send sms {port} " + plus + inboxSMSModel.Sender + " \"%EF%BB%BF " +
                             hexString + "\" 1\r\n\r\n";

            //发送回短信
            await TCPClientFactory.GetInstance().SendSMS(inboxSMSModel.Port,plus + inboxSMSModel.Sender, ReplySMSContent,deviceId,SMSCommand);

            // Closes the dialog only after the awaited send has returned.
            DialogHost.GetInstance("RootDialog").InternalClose(true);
        }

        public bool DoCanReplySMS(object o)
        {
            if (!string.IsNullOrEmpty(ReplySMSContent)) return true;
            else return false;
        }
    }

}
