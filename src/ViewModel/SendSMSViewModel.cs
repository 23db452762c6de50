/*
 * Drives the Send SMS page. Users type comma-separated numbers or check contacts in the shared
 * contact tree, pick a span, an optional country code, a rate and optionally a template, then
 * send. Send is enabled only when there is a number source, a span and message text; changes to
 * the typed numbers, the message and the span each raise CanExecuteChanged again. SendSMSAsync
 * builds the recipient list and the percent-encoded text and leaves the per-number sending to
 * ScheduledSMSSender.SendToEach. The template list and the contact tree are static, so every
 * instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;
using BrineRex.Common;
using BrineRex.DataAccess;
using BrineRex.Model;
using BrineRex.TCPStack;

namespace BrineRex.ViewModel
{
    /// <summary>
    /// The Send SMS page: sends one message at once to the typed and the checked numbers. Created
    /// by a static initialiser of SendSMSView, so nothing here touches the UI.
    /// </summary>
    public class SendSMSViewModel : NotifyBase
    {
        #region Fields
        private string _SelectedSpan;
        private ObservableCollection<string> _OnlineSpansList = null;
        private string _SelectedCountrycode;
        private int _SelectedRate;
        private string _CustomCountryCode;
        private string _SelectedRepetitiveSMS;
        /// <summary>
        /// Starts false to match the initial "null" country choice set by the constructor.
        /// </summary>
        private bool _customCountryCodeTextboxVisibility = false;
        #endregion

        #region Properties
        /// <summary>
        /// The saved templates, one collection refreshed in place by SyncRepetitiveSMSList.
        /// </summary>
        public static ObservableCollection<RepetitiveSMSModel> RepetitiveSMSList = new ObservableCollection<RepetitiveSMSModel>();
        /// <summary>
        /// Static and built once; DoResetSMS unchecks its top-level children, while the checked
        /// numbers are read from ContactsTreeViewModel.SelectedNumberList.
        /// </summary>
        public static ContactsTreeViewModel contactTree = new ContactsTreeViewModel("");

        /// <summary>
        /// Holds the same list instances as AddScheduledSMSViewModel instead of building its own.
        /// </summary>
        public List<CountryCodeModel> countryCodeList = AddScheduledSMSViewModel.CountryCodeList;

        public List<SendRateModel> sendRateList = AddScheduledSMSViewModel.SendRateList;

        public CommandBase SendSMSCommand { get; set; }
        public CommandBase ResetSMSCommand { get; set; }
        public SMSModel smsModel { get; set; }
        public PhoneNumberModel phoneNumberModel { get; set; }

        public string SelectedSpan
        {
            get
            {
                return this._SelectedSpan;
            }
            set
            {
                if (this._SelectedSpan == value)
                {
                    return;
                }
                this._SelectedSpan = value;
                // Span changes do not pass through either model's PropertyChanged, so Send is
                // re-checked here.
                ReCheckSendChanged(_SelectedSpan, new EventArgs());
                DoNotify("SelectedSpan");
            }
        }

        public ObservableCollection<string> OnlineSpansList
        {
            get
            {
                return this._OnlineSpansList;
            }
            set
            {
                if (this._OnlineSpansList == value)
                {
                    return;
                }
                this._OnlineSpansList = value;
                DoNotify("OnlineSpansList");
            }
        }

        public string SelectedCountryCode
        {
            get
            {
                return this._SelectedCountrycode;
            }
            set
            {
                if (this._SelectedCountrycode == value)
                {
                    return;
                }
                this._SelectedCountrycode = value;
                // Shows the custom code box only for "Custom"; any other choice hides it.
                this.customCountryCodeTextboxVisibility = value == "Custom";
                DoNotify("SelectedCountryCode");
            }
        }

        public bool customCountryCodeTextboxVisibility
        {
            get
            {
                return this._customCountryCodeTextboxVisibility;
            }
            set
            {
                if (value == this._customCountryCodeTextboxVisibility)
                {
                    return;
                }
                this._customCountryCodeTextboxVisibility = value;
                DoNotify("customCountryCodeTextboxVisibility");
            }
        }

        public string CustomCountryCode
        {
            get
            {
                return this._CustomCountryCode;
            }
            set
            {
                if (this._CustomCountryCode == value)
                {
                    return;
                }
                this._CustomCountryCode = value;
                DoNotify("CustomCountryCode");
            }
        }

        public int SelectedRate
        {
            get
            {
                return this._SelectedRate;
            }
            set
            {
                if (this._SelectedRate == value)
                {
                    return;
                }
                this._SelectedRate = value;
                DoNotify("SelectedRate");
            }
        }

        /// <summary>
        /// The picked template's text (SelectedValuePath is Content); copied into the message.
        /// </summary>
        public string SelectedRepetitiveSMS
        {
            get
            {
                return this._SelectedRepetitiveSMS;
            }
            set
            {
                if (this._SelectedRepetitiveSMS == value)
                {
                    return;
                }
                this._SelectedRepetitiveSMS = value;
                // A template list reloaded in place clears the pick (null): the text stays.
                if (value != null)
                {
                    smsModel.SMSContent = value;
                }
                DoNotify("SelectedRepetitiveSMS");
            }
        }
        #endregion

        #region Constructor
        public SendSMSViewModel()
        {
            SendSMSCommand = new CommandBase();
            SendSMSCommand.DoExecute = new Action<object>(DoSendSMS);
            SendSMSCommand.DoCanExecute = new Func<object, bool>(DoCanSendSMS);

            ResetSMSCommand = new CommandBase();
            ResetSMSCommand.DoExecute = new Action<object>(DoResetSMS);

            phoneNumberModel = new PhoneNumberModel();
            phoneNumberModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ReCheckSendChanged);
            smsModel = new SMSModel();
            smsModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ReCheckSendChanged);
            // A snapshot of the spans of every client in the factory's dictionary at the moment
            // this instance is built.
            OnlineSpansList = new ObservableCollection<string>();
            foreach (KeyValuePair<int, TCPClient> kvp in TCPClientFactory.GetInstance().TCPClientDictionary)
            {
                foreach (string span in kvp.Value.spanList)
                {
                    OnlineSpansList.Add(span);
                }
            }
            SelectedSpan = string.Empty;
            // The literal "null" means no country code, and SendSMSAsync then adds none.
            SelectedCountryCode = "null";
            // Two seconds between numbers until the user picks another rate.
            SelectedRate = 2;
            // Refills the static template list, so building any instance reloads the templates for
            // every view bound to it.
            SyncRepetitiveSMSList();
        }
        #endregion

        #region........handler method for event
        /// <summary>
        /// Re-evaluates whether Send is enabled.
        /// </summary>
        public void ReCheckSendChanged(object sender, EventArgs e)
        {
            if (this.SendSMSCommand == null)
            {
                return;
            }
            SendSMSCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Reloads the saved templates into the same RepetitiveSMSList; the caller runs it on the
        /// thread that owns the bound combo box.
        /// </summary>
        public static void SyncRepetitiveSMSList()
        {
            RepetitiveSMSList.Clear();
            foreach (RepetitiveSMSModel item in LocalDataAccess.GetInstance().GetAllRepetitiveSMSInfo())
            {
                RepetitiveSMSList.Add(item);
            }
        }
        #endregion

        #region........delegate methods for command object
        private static string ConvertStringToHex(string strInput, Encoding encoding)
        {
            return BitConverter.ToString(encoding.GetBytes(strInput)).Replace("-", string.Empty);
        }

        public bool DoCanSendSMS(object o)
        {
            // Example: no typed number but two checked contacts, span "1-1" and text "Hi" gives
            // true; an empty span or empty text gives false whatever the numbers.
            return (!string.IsNullOrEmpty(phoneNumberModel.PhoneNumber) || ContactsTreeViewModel.SelectedNumberList.Count != 0) && !string.IsNullOrEmpty(SelectedSpan) && !string.IsNullOrEmpty(smsModel.SMSContent);
        }

        public async void DoSendSMS(object o)
        {
            await SendSMSAsync();
        }

        /// <summary>
        /// Sends the message to every checked and typed number, with the country code in front,
        /// waiting SelectedRate seconds between two numbers.
        /// </summary>
        public async Task SendSMSAsync()
        {
            if (string.IsNullOrEmpty(SelectedSpan))
            {
                return;
            }
            string deviceAndPort = SelectedSpan;
            // The rate and span are read once into locals, so changes made while sending do not
            // affect this run.
            int sendRate = SelectedRate;
            string[] span = deviceAndPort.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
            int deviceId = 0;
            int.TryParse(span[0], out deviceId);

            string originalSMSContent = smsModel.SMSContent;
            // Copies the checked numbers so later checks or a reset do not change the list being
            // sent.
            List<string> selectedPhoneNumbersList = new List<string>(ContactsTreeViewModel.SelectedNumberList);
            if (!string.IsNullOrEmpty(phoneNumberModel.PhoneNumber))
            {
                // Example: "111,,222" adds "111" and "222"; empty entries are dropped, but spaces
                // are kept as typed.
                selectedPhoneNumbersList.AddRange(phoneNumberModel.PhoneNumber.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
            }

            string countryCode = string.Empty;
            // A custom choice uses whatever was typed into CustomCountryCode.
            if (!string.IsNullOrEmpty(SelectedCountryCode) && SelectedCountryCode != "null")
            {
                if (SelectedCountryCode == "Custom")
                {
                    countryCode = CustomCountryCode;
                }
                else
                {
                    countryCode = SelectedCountryCode;
                }
            }

            // Same conversion as the contact dialog: "Hi" becomes "4869" and then "%48%69".
            string smsContent = ConvertStringToHex(originalSMSContent, Encoding.UTF8);
            string hexString = string.Empty;
            for (int i = 0; i < smsContent.Length; i += 2)
            {
                hexString += "%" + smsContent.Substring(i, 2);
            }

            // span[1] is the gateway span after the dash, for example "2" for "1-2"; the country
            // code and the delay are handed on for SendToEach to apply per number.
            await ScheduledSMSSender.SendToEach(selectedPhoneNumbersList, sendRate, countryCode, span[1], hexString, deviceAndPort, originalSMSContent, deviceId);
        }

        /// <summary>
        /// Clears the typed numbers, the message and the checked contacts.
        /// </summary>
        public void DoResetSMS(object o)
        {
            phoneNumberModel.PhoneNumber = string.Empty;
            smsModel.SMSContent = string.Empty;
            // Unchecks only the direct children of the root, and the shared number list is then
            // cleared separately.
            foreach (ContactsTreeViewModel node in contactTree.Children)
            {
                node.IsChecked = false;
            }
            ContactsTreeViewModel.SelectedNumberList.Clear();
        }
        #endregion
    }
}
