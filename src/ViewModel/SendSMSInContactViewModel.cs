/*
 * Backs a dialog that sends one SMS to a single contact given as "Name(number)" text. The
 * constructor gathers the spans of every client in the TCP client factory and loads the saved
 * templates. Picking a template copies its text into the message model. Changes to the message or
 * the span re-evaluate whether Send is enabled. Sending closes the RootDialog, percent-encodes the
 * UTF-8 bytes of the text into a gateway smscommand and hands it, with the span and device id, to
 * the TCP client factory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using MaterialDesignThemes.Wpf;
using BrineRex.Common;
using BrineRex.DataAccess;
using BrineRex.Model;

namespace BrineRex.ViewModel
{
    public class SendSMSInContactViewModel : NotifyBase
    {

        private string _NameAndPhonenumber;
        private ObservableCollection<string> _OnlineSpansList;
        /// <summary>
        /// Holds a span string such as "1-2"; DoSendSMS parses the part before the dash as the
        /// device id and uses the part after it as the gateway span.
        /// </summary>
        private string _SelectedSpan;
        private string _SelectedRepetitiveSMS;

        /// <summary>
        /// For storing the concatenation of name and telephone number.
        /// </summary>
        public string NameAndPhonenumber
        {
            get { return _NameAndPhonenumber; }
            set
            {
                if (_NameAndPhonenumber == value)
                    return;
                _NameAndPhonenumber = value;
                DoNotify("NameAndPhonenumber");
            }
        }

        public SendSMSInSMSModel sendSMSInSMSModel { get; set; }

        public ObservableCollection<string> OnlineSpansList
        {
            get { return _OnlineSpansList; }
            set
            {
                if (_OnlineSpansList == value)
                    return;
                _OnlineSpansList = value;

                DoNotify("OnlineSpansList");
            }
        }

        public string SelectedSpan
        {
            get { return _SelectedSpan; }
            set
            {
                if (_SelectedSpan == value)
                    return;
                _SelectedSpan = value;
                // Span changes do not pass through sendSMSInSMSModel's PropertyChanged hook, so
                // Send is re-checked here directly.
                ReCheckSaveChanged(_SelectedSpan, new EventArgs());
                DoNotify("SelectedSpan");
            }
        }

        public string SelectedRepetitiveSMS
        {
            get { return _SelectedRepetitiveSMS; }
            set
            {
                if (_SelectedRepetitiveSMS == value)
                    return;
                _SelectedRepetitiveSMS = value;
                // Replaces whatever message was typed with the template text.
                sendSMSInSMSModel.SMSContent = value;
                DoNotify("SelectedRepetitiveSMS");
            }
        }

        /// <summary>
        /// Send SMS message.
        /// </summary>
        public CommandBase SendSMSCommand { get; set; }

        public ObservableCollection<RepetitiveSMSModel> RepetitiveSMSList = new ObservableCollection<RepetitiveSMSModel>();

        public SendSMSInContactViewModel(string nameAndPhonenumber)
        {
            //Alerts whether the channel span is selected, smsContent is filled
            SendSMSCommand = new CommandBase();
            SendSMSCommand.DoExecute = this.DoSendSMS;
            SendSMSCommand.DoCanExecute = this.DoCanSendSMS;

            NameAndPhonenumber = nameAndPhonenumber;

            sendSMSInSMSModel = new SendSMSInSMSModel();
            // Any property change of the message model runs DoCanSendSMS again through
            // ReCheckSaveChanged.
            sendSMSInSMSModel.PropertyChanged += ReCheckSaveChanged;

            OnlineSpansList = new ObservableCollection<string>();
            foreach (KeyValuePair<int, BrineRex.TCPStack.TCPClient> o in BrineRex.TCPStack.TCPClientFactory.GetInstance().TCPClientDictionary)
            {
                foreach (string span in o.Value.spanList)
                {
                    OnlineSpansList.Add(span);
                }
            }
            //Default is empty
            SelectedSpan = string.Empty;

            // Replaces the field's initial empty collection with the loaded list; this dialog
            // keeps its own list, separate from SendSMSViewModel's static one.
            RepetitiveSMSList = LocalDataAccess.GetInstance().GetAllRepetitiveSMSInfo();
        }

        private void ReCheckSaveChanged(object sender, EventArgs e)
        {
            SendSMSCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Whether the SMS can be sent: content is filled and a span is selected.
        /// </summary>
        /// <param name="o">Current object.</param>
        public bool DoCanSendSMS(object o)
        {
            if (string.IsNullOrEmpty(sendSMSInSMSModel.SMSContent) || string.IsNullOrEmpty(SelectedSpan))
            {
                return false;
            }
            else
            {
                return true;
            }               
        }

        /// <summary>
        /// Example: "Hi" in UTF-8 gives bytes 48 and 69, BitConverter yields "48-69", and removing
        /// dashes returns "4869".
        /// </summary>
        private static string ConvertStringToHex(string strInput, Encoding encoding)
        {
            string strRet = BitConverter.ToString(encoding.GetBytes(strInput)).Replace("-", String.Empty);
            return strRet;
        }

        public async void DoSendSMS(object o)
        {
            // Keeps the plain text for SendSMS, because smsContent is replaced by its hex form
            // below.
            string originalSMSContent = sendSMSInSMSModel.SMSContent;
            var smsContent = sendSMSInSMSModel.SMSContent;
            var hexString = string.Empty;

            if(SelectedSpan == string.Empty) return;
            string deviceAndPort = SelectedSpan;
            string[] deviceAndPortsplit = deviceAndPort.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);

            int deviceId = 0;
            // A first part that is not a number leaves deviceId at 0.
            int.TryParse(deviceAndPortsplit[0], out deviceId);

            // Splitting on "(" and ")" with empty entries removed turns "Name(123)" into ["Name",
            // "123"]. The last element is taken as the phone number, so an empty name or one with
            // its own parentheses does not move it.
            string[] numberSplit = NameAndPhonenumber.Split(new string[] { "(", ")" }, StringSplitOptions.RemoveEmptyEntries);

            // The dialog closes before the command is built and sent, so it does not wait for the
            // send.
            DialogHost.GetInstance("RootDialog").InternalClose(true);

            smsContent = ConvertStringToHex(smsContent, Encoding.UTF8);

            // Walks the hex two characters at a time and puts % before each byte, so "4869"
            // becomes "%48%69".
            for (int i = 0; i < smsContent.Length; i = i + 2)
            {
                string tmp = smsContent.Substring(i, 2);
                tmp = "%" + tmp;
                hexString += tmp;
            }

            // Example: span "1-2", contact "Ann(555)" and text "Hi" give "command: gsm send sms 2
            // 555 \"%EF%BB%BF %48%69\" 1", and the message ends with the blank line that closes
            // it.
            string smsCommand = "Action: smscommand\r\n" + "command: gsm send sms " + deviceAndPortsplit[1] + " " + numberSplit[numberSplit.Length - 1] + " \"%EF%BB%BF " + hexString + "\" 1\r\n\r\n";

            // Passes the plain text alongside the built command, together with the whole span
            // string and the device id.
            await BrineRex.TCPStack.TCPClientFactory.GetInstance().SendSMS(deviceAndPort, numberSplit[numberSplit.Length - 1] ?? string.Empty, originalSMSContent, deviceId, smsCommand);          
        }
    }
}
