using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BrineRex.Common;
using BrineRex.Model;

namespace BrineRex.ViewModel
{
    // PLACEHOLDER: completed by issue 4.
    public class SendSMSViewModel : NotifyBase
    {
        public static ObservableCollection<RepetitiveSMSModel> RepetitiveSMSList = new ObservableCollection<RepetitiveSMSModel>();
        public static ContactsTreeViewModel contactTree = new ContactsTreeViewModel("");
        public ObservableCollection<string> OnlineSpansList = new ObservableCollection<string>();
        public List<CountryCodeModel> countryCodeList = new List<CountryCodeModel>();
        public List<SendRateModel> sendRateList = new List<SendRateModel>();

        public void ReCheckSendChanged(object sender, EventArgs e)
        {
        }

        public static void SyncRepetitiveSMSList()
        {
        }
    }
}
