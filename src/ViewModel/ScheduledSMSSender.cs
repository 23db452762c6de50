using System;
using System.Threading.Tasks;
using Quartz;
using BrineRex.TCPStack;

namespace BrineRex.ViewModel
{
    /// <summary>
    /// Quartz job that AddScheduledSMSViewModel schedules: at its time it sends the saved message
    /// to each number in turn, waiting the send rate between two numbers.
    /// </summary>
    public class ScheduledSMSSender : IJob
    {
        public async Task Execute(IJobExecutionContext context)
        {
            JobDataMap data = context.JobDetail.JobDataMap;
            int sendRate = data.GetInt("sendRate");
            int deviceId = data.GetInt("deviceId");
            string originalContent = data.GetString("originalContent");
            string span = data.GetString("span");
            string countryCode = data.GetString("countryCode");
            string hexString = data.GetString("hexString");
            string deviceAndPort = data.GetString("deviceAndPort");
            string[] numbers = data.GetString("phoneNumberList").Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < numbers.Length; i++)
            {
                if (i > 0)
                    await Task.Delay(TimeSpan.FromSeconds(sendRate));
                string receiver = countryCode + numbers[i];
                string smsCommand = "Action: smscommand\r\n" + "command: gsm send sms " + span + " " + receiver + " \"%EF%BB%BF " + hexString + "\" 1\r\n\r\n";
                await TCPClientFactory.GetInstance().SendSMS(deviceAndPort, receiver, originalContent, deviceId, smsCommand);
            }
        }
    }
}
