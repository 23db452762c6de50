/*
 * Backs the dialog that schedules one SMS for a later moment, using a date, a time, an online
 * span, a send rate, an optional country code, and recipients that are typed in or ticked in the
 * contact tree. The date and time setters merge into the static StartDateTime, and each input
 * change calls ReCheckSendChanged so the save command asks DoCanSaveScheduledSMS again. On save,
 * DoSaveScheduledSMS stores the task through LocalDataAccess and packs the details into a Quartz
 * job named by the stored id. It then schedules that job on MainViewModel.scheduler to fire once
 * at StartDateTime and closes the dialog.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Quartz;
using BrineRex.Common;
using BrineRex.DataAccess;
using BrineRex.Model;
using BrineRex.TCPStack;

namespace BrineRex.ViewModel
{
    public class AddScheduledSMSViewModel : NotifyBase
    {
        #region Fields
        /// <summary>
        /// Only the date part of this value is used when StartDateTime is rebuilt; its time of day
        /// is ignored.
        /// </summary>
        private DateTime _StartDateTime;
        /// <summary>
        /// Only the hour, minute and second of this value are used; its date part is ignored.
        /// </summary>
        private DateTime _StartTime;
        private string _SelectedSpan;
        /// <summary>
        /// Being static, the combined moment is shared by all instances and read by both command
        /// delegates. It holds DateTime.MinValue until a date or time setter first runs.
        /// </summary>
        public static DateTime StartDateTime = new DateTime();
        private ObservableCollection<string> _OnlineSpansList = null;
        private string _SelectedCountrycode;
        private int _SelectedRate;
        private string _CustomCountryCode;
        #endregion

        #region Properties
        /// <summary>
        /// Recipients ticked in the tree are read through the static
        /// ContactsTreeViewModel.SelectedNumberList, not through this instance.
        /// </summary>
        public ContactsTreeViewModel contactTree = new ContactsTreeViewModel("");

        public DateTime StartDate
        {
            get
            {
                return this._StartDateTime;
            }
            set
            {
                if (this._StartDateTime == value)
                {
                    return;
                }


                this._StartDateTime = value;
                // Combines the new date with the current time of day. For example, a date of the
                // 3rd with a time of 14:30:05 gives the 3rd at 14:30:05. Milliseconds are dropped.
                AddScheduledSMSViewModel.StartDateTime = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, StartTime.Hour, StartTime.Minute, StartTime.Second);
                // A new moment can move past or before DateTime.Now, which changes CanExecute, so
                // the command is asked again. The empty-string sender is not read.
                this.ReCheckSendChanged("", new EventArgs());


                base.DoNotify("StartDate");
            }
        }

        public DateTime StartTime
        {
            get
            {
                return this._StartTime;
            }
            set
            {
                if (value == this._StartTime)
                {
                    return;
                }

                this._StartTime = value;
                // This is the same merge as in StartDate, so StartDateTime reflects both halves
                // whichever one changed last.
                AddScheduledSMSViewModel.StartDateTime = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, StartTime.Hour, StartTime.Minute, StartTime.Second);
                this.ReCheckSendChanged("", new EventArgs());

                base.DoNotify("StartTime");
            }
        }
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
                // Choosing or clearing a span can enable or disable saving, so CanExecute is asked
                // again.
                ReCheckSendChanged(_SelectedSpan, new EventArgs());
                base.DoNotify("SelectedSpan");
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
                base.DoNotify("OnlineSpansList");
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
                // The "Custom" entry shows the textbox for a typed code, and any other entry hides
                // it. CustomCountryCode keeps its text either way.
                if(value == "Custom")
                    this.customCountryCodeTextboxVisibility = true;
                else
                    this.customCountryCodeTextboxVisibility = false;
                base.DoNotify("SelectedCountryCode");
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
                // The rate takes no part in CanExecute, but the command is asked again just the
                // same.
                ReCheckSendChanged(_SelectedRate, new EventArgs());
                base.DoNotify("SelectedRate");
            }
        }

        /// <summary>
        /// The instance field and the static list refer to the same List object, so a change made
        /// through either one is seen by every dialog.
        /// </summary>
        public List<CountryCodeModel> countryCodeList = CountryCodeList;
        /// <summary>
        /// Each entry pairs the value used at send time with the label shown to the user. "null"
        /// and "Custom" are marker values that SelectedCountryCode and DoSaveScheduledSMS treat
        /// specially.
        /// </summary>
        public static List<CountryCodeModel> CountryCodeList = new List<CountryCodeModel>
        {
            new CountryCodeModel("null","No Use"),
            new CountryCodeModel("Custom","Custom"),
            new CountryCodeModel("+244","Angola +244"),
            new CountryCodeModel("+93","Afghanistan +93"),
            new CountryCodeModel("+355","Albania +355"),
            new CountryCodeModel("+213","Algeria +213"),
            new CountryCodeModel("+376","Andorra +376"),
            new CountryCodeModel("+1264","Anguilla +1264"),
            new CountryCodeModel("+1268","Antigua +1268"),
            new CountryCodeModel("+54","Argentina +54"),
            new CountryCodeModel("+374","Armenia +374"),
            new CountryCodeModel("+247","Ascension +247"),
            new CountryCodeModel("+61","Australia +61"),
            new CountryCodeModel("+43","Austria +43"),
            new CountryCodeModel("+994","Azerbaijan +994"),
            new CountryCodeModel("+1242","Bahamas +1242"),
            new CountryCodeModel("+973","Bahrain +973"),
            new CountryCodeModel("+880","Bangladesh +880"),
            new CountryCodeModel("+1246","Barbados +1246"),
            new CountryCodeModel("+375","Belarus +375"),
            new CountryCodeModel("+32","Belgium +32"),
            new CountryCodeModel("+501","Belize +501"),
            new CountryCodeModel("+229","Benin +229"),
            new CountryCodeModel("+1441","Bermuda +1441"),
            new CountryCodeModel("+591","Bolivia +591"),
            new CountryCodeModel("+267","Botswana +267"),
            new CountryCodeModel("+55","Brazil +55"),
            new CountryCodeModel("+673","Brunei Darussalam +673"),
            new CountryCodeModel("+359","Bulgaria +359"),
            new CountryCodeModel("+226","Burkina Faso +226"),
            new CountryCodeModel("+95","Burma +95"),
            new CountryCodeModel("+257","Burundi +257"),
            new CountryCodeModel("+237","Cameroon +237"),
            new CountryCodeModel("+1","Canada +1"),
            new CountryCodeModel("+1345","Cayman Islands +1345"),
            new CountryCodeModel("+236","Central African Republic +236"),
            new CountryCodeModel("+235","Chad +235"),
            new CountryCodeModel("+56","Chile +56"),
            new CountryCodeModel("+86","China +86"),
            new CountryCodeModel("+57","Colombia +57"),
            new CountryCodeModel("+242","Congo +242"),
            new CountryCodeModel("+682","Cook Islands +682"),
            new CountryCodeModel("+506","Costa Rica +506"),
            new CountryCodeModel("+53","Cuba +53"),
            new CountryCodeModel("+357","Cyprus +357"),
            new CountryCodeModel("+420","Czech Republic +420"),
            new CountryCodeModel("+45","Denmark +45"),
            new CountryCodeModel("+253","Djibouti +253"),
            new CountryCodeModel("+1809","Dominican Republic +1809"),
            new CountryCodeModel("+593","Ecuador +593"),
            new CountryCodeModel("+20","Egypt +20"),
            new CountryCodeModel("+503","El Salvador +503"),
            new CountryCodeModel("+372","Estonia +372"),
            new CountryCodeModel("+251","Ethiopia +251"),
            new CountryCodeModel("+679","Fiji Islands +679"),
            new CountryCodeModel("+358","Finland +358"),
            new CountryCodeModel("+33","France +33"),
            new CountryCodeModel("+594","French Guiana +594"),
            new CountryCodeModel("+241","Gabonese Republic +241"),
            new CountryCodeModel("+220","Gambia +220"),
            new CountryCodeModel("+995","Georgia +995"),
            new CountryCodeModel("+49","Germany +49"),
            new CountryCodeModel("+233","Ghana +233"),
            new CountryCodeModel("+350","Gibraltar +350"),
            new CountryCodeModel("+30","Greece +30"),
            new CountryCodeModel("+1473","Grenada +1473"),
            new CountryCodeModel("+1671","Guam +1671"),
            new CountryCodeModel("+502","Guatemala +502"),
            new CountryCodeModel("+224","Guinea +224"),
            new CountryCodeModel("+592","Guyana +592"),
            new CountryCodeModel("+509","Haiti +509"),
            new CountryCodeModel("+504","Honduras +504"),
            new CountryCodeModel("+852","Hong Kong +852"),
            new CountryCodeModel("+36","Hungary +36"),
            new CountryCodeModel("+354","Iceland +354"),
            new CountryCodeModel("+91","India +91"),
            new CountryCodeModel("+62","Indonesia +62"),
            new CountryCodeModel("+98","Iran +98"),
            new CountryCodeModel("+964","Iraq +964"),
            new CountryCodeModel("+353","Ireland +353"),
            new CountryCodeModel("+972","Israel +972"),
            new CountryCodeModel("+39","Italy +39"),
            new CountryCodeModel("+225","Ivory Coast +225"),
            new CountryCodeModel("+1876","Jamaica    +1876"),
            new CountryCodeModel("+81","Japan +81"),
            new CountryCodeModel("+962","Jordan +962"),
            new CountryCodeModel("+855","Kampuchea (Cambodia) +855"),
            new CountryCodeModel("+7","Kazakstan +7")
        };

        public List<SendRateModel> sendRateList = SendRateList;
        /// <summary>
        /// Each entry pairs the integer stored in SelectedRate with its label. The constructor's
        /// default of 2 matches the first entry.
        /// </summary>
        public static List<SendRateModel> SendRateList = new List<SendRateModel>
        {
            new SendRateModel(2,"2S"),
            new SendRateModel(5,"5S"),
            new SendRateModel(10,"10S"),
            new SendRateModel(30,"30S"),
            new SendRateModel(60,"60S"),
        };


        public CommandBase SaveScheduledSMSCommand { get; set; }
        private bool _customCountryCodeTextboxVisibility = false;
        /// <summary>
        /// This is set only by the SelectedCountryCode setter and is true exactly while "Custom" is
        /// selected.
        /// </summary>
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
                base.DoNotify("customCountryCodeTextboxVisibility");
            }
        }
        /// <summary>
        /// This is read only when SelectedCountryCode is "Custom", and no format check is made on
        /// it here.
        /// </summary>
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
                base.DoNotify("CustomCountryCode");
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// ctor to initialize command object
        /// and command hanler
        /// </summary>
        public AddScheduledSMSViewModel()
        {
            // At this point StartTime still holds its default midnight, so StartDateTime becomes
            // today at 00:00:00.
            StartDate = DateTime.Now;
            // Only the midnight time of day from this parse matters. StartDateTime stays at today
            // 00:00:00, which is already past, so saving stays disabled until a later time is
            // chosen.
            StartTime = DateTime.Parse("01/01/1900 00:00:00");

            SaveScheduledSMSCommand = new CommandBase();
            SaveScheduledSMSCommand.DoExecute = new Action<object>(DoSaveScheduledSMS);
            SaveScheduledSMSCommand.DoCanExecute = new Func<object, bool>(DoCanSaveScheduledSMS);

            phoneNumberModel = new PhoneNumberModel();
            // Edits to the typed numbers or to the message text make the save command ask
            // CanExecute again.
            phoneNumberModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ReCheckSendChanged);
            OnlineSpansList = new ObservableCollection<string>();
            smsModel = new SMSModel();
            smsModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ReCheckSendChanged);
            // Collects every span from each client in the factory's dictionary, once, when the
            // dialog is built. The list is not refreshed afterwards.
            foreach (KeyValuePair<int,TCPClient> kvp in TCPClientFactory.GetInstance().TCPClientDictionary)
            {
                foreach (string span in kvp.Value.spanList)
                {
                    OnlineSpansList.Add(span);
                }
            }
            // An empty selection keeps saving disabled until a span is chosen.
            SelectedSpan = string.Empty;
            // Starts on the "No Use" entry, which also keeps the custom-code textbox hidden.
            SelectedCountryCode = "null";
            SelectedRate = 2;

        }


        #endregion

        #region........handler method for event
        /// <summary>
        /// handler method to revalidate delegate state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ReCheckSendChanged(object sender, EventArgs e)
        {
            // Property setters run from the constructor before the command exists, so this method
            // returns early in that case.
            if (this.SaveScheduledSMSCommand == null)
                return;
            SaveScheduledSMSCommand.RaiseCanExecuteChanged();
        }
        #endregion

        #region........delegate methods for command object
        
        /// <summary>
        /// converts a string to its hex representation in the given encoding
        /// </summary>
        /// <param name="strInput"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        private static string ConvertStringToHex(string strInput, Encoding encoding)
        {
            // For example, "Hi" in UTF-8 gives bytes 0x48 0x69. BitConverter writes these as
            // "48-69", and the Replace turns that into "4869".
            return BitConverter.ToString(encoding.GetBytes(strInput)).Replace("-", string.Empty);
        }

        /// <summary>
        /// delegate method to execute when command is clicked
        /// </summary>
        /// <param name="o"></param>
        public async void DoSaveScheduledSMS(object o)
        {
            // Returns without storing anything or closing the dialog when no span is chosen.
            if(SelectedSpan == string.Empty)
                return;
            // Reads the shared static moment rather than the two separate properties.
            DateTime dt = AddScheduledSMSViewModel.StartDateTime;
            string deviceAndPort = SelectedSpan;
            int sendRate = SelectedRate;
            // SelectedSpan is split on "-", with the first part parsed as the device id and the
            // second part passed to the job as "span". For example, "3-7" gives deviceId 3 and
            // span "7".
            string[]  span = deviceAndPort.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
            int deviceId=0;
            // A first part that is not a number leaves deviceId at 0 instead of throwing.
            int.TryParse(span[0],out deviceId);

            string smsContent = smsModel.SMSContent;
            string originalSMSContent = smsModel.SMSContent;
            string countryCode = string.Empty;
            string phoneNumber = phoneNumberModel.PhoneNumber;
            string hexString = string.Empty;
            List<string> selectedPhoneNumbersList = new List<string>();
            // The static selection is copied so that later ticks in the contact tree do not change
            // this job.
            foreach(string number in ContactsTreeViewModel.SelectedNumberList)
            {
                selectedPhoneNumbersList.Add(number);
            }
            if (!string.IsNullOrEmpty(phoneNumber))
            {
                // Typed numbers are separated by commas, and empty pieces from ",," or a trailing
                // comma are dropped.
                string[] phoneArray = phoneNumber.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string numbers in phoneArray)
                {
                    if (!string.IsNullOrEmpty(numbers))
                    {
                        selectedPhoneNumbersList.Add(numbers);
                    }
                }
            }
            string phoneNumbers = string.Empty;
            // Joins the numbers with commas. For example, tree number A plus typed "B,C" gives
            // "A,B,C". A number that appears in both sources is kept twice.
            for (int i=0;i< selectedPhoneNumbersList.Count;i++)
            {
                if(i< selectedPhoneNumbersList.Count - 1)
                {
                    phoneNumbers += selectedPhoneNumbersList[i];
                    phoneNumbers += ",";
                }
                else
                {
                    phoneNumbers += selectedPhoneNumbersList[i];
                }
            }

            // Neither "null" nor an empty selection adds a prefix. "Custom" uses whatever was
            // typed, which may be empty.
            if (!string.IsNullOrEmpty(SelectedCountryCode) && SelectedCountryCode != "null")
            {
                if(SelectedCountryCode == "Custom")
                {
                    countryCode = CustomCountryCode;
                }
                else
                {
                    countryCode = SelectedCountryCode;
                }
            }
            // The UTF-8 hex is then cut into byte pairs, each prefixed with "%". For example,
            // "4869" becomes "%48%69" in hexString.
            smsContent = ConvertStringToHex(smsContent, Encoding.UTF8);
            // The hex text always has an even length, two digits per byte, so Substring(i, 2)
            // stays within bounds.
            for (int i = 0; i < smsContent.Length; i += 2)
            {
                string tmp = smsContent.Substring(i, 2);
                tmp = "%" + tmp;
                hexString += tmp;
            }

            (int count,int id) = LocalDataAccess.GetInstance().SaveScheduledSMSInfo(deviceAndPort, phoneNumbers, originalSMSContent, deviceId.ToString(), sendRate.ToString(), dt);
            // The stored id becomes the job name inside the "SMSTask" group. When the save returns
            // no positive id, the name is "-1".
            int Id = -1;
            if (id > 0)
                Id = id;
            // The job data carries everything ScheduledSMSSender reads. "content" and
            // "originalContent" both get the plain text, while "hexString" carries the
            // percent-encoded form.
            var builder = JobBuilder.Create<ScheduledSMSSender>()
                .SetJobData(new JobDataMap
                {
                    new KeyValuePair<string,object>("sendRate",sendRate),
                    new KeyValuePair<string,object>("originalContent",originalSMSContent),
                    new KeyValuePair<string,object>("content",originalSMSContent),
                    new KeyValuePair<string,object>("span",span[1]),
                    new KeyValuePair<string,object>("countryCode",countryCode),

                    new KeyValuePair<string,object>("hexString",hexString),
                    new KeyValuePair<string,object>("phoneNumberList",phoneNumbers),
                    new KeyValuePair<string,object>("deviceId",deviceId),
                    new KeyValuePair<string,object>("deviceAndPort",deviceAndPort)
                })
                .WithIdentity(Id.ToString(), "SMSTask");
            var job = builder.Build();
 
            // A trigger with only StartAt fires once. dt has an unspecified Kind, so its
            // conversion to DateTimeOffset treats it as local time.
            ITrigger trigger = TriggerBuilder.Create()
                .StartAt(dt)
                .Build();

            // ConfigureAwait(true) resumes on the captured UI context, so the dialog is closed
            // there and only after the job has been scheduled.
            await MainViewModel.scheduler.ScheduleJob(job,trigger).ConfigureAwait(true);
            // to close dialog
            DialogHost.GetInstance("RootDialog").InternalClose(true);
        }

        /// <summary>
        /// delegate method to check whether the command can execute
        /// </summary>
        /// <param name="o"></param>
        public bool DoCanSaveScheduledSMS(object o)
        {
            // The moment must lie strictly in the future. This is checked only when CanExecute is
            // asked again, not on a timer.
            if (StartDateTime <= DateTime.Now)
                return false;
            // Saving needs at least one recipient source (typed text or a tree selection), a
            // chosen span and non-empty message text.
            if ((!string.IsNullOrEmpty(phoneNumberModel.PhoneNumber) || ContactsTreeViewModel.SelectedNumberList.Count != 0) && !string.IsNullOrEmpty(SelectedSpan) && !string.IsNullOrEmpty(smsModel.SMSContent))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
