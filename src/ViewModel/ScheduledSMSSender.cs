using System;
using System.Collections.Generic;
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
            string[] numbers = data.GetString("phoneNumberList").Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            await SendToEach(numbers, data.GetInt("sendRate"), data.GetString("countryCode"), data.GetString("span"),
                data.GetString("hexString"), data.GetString("deviceAndPort"), data.GetString("originalContent"), data.GetInt("deviceId"));
        }

        /// <summary>
        /// Sends the message to each number in turn, with the country code in front, waiting
        /// sendRate seconds between two numbers; the Send SMS page sends through it too.
        /// </summary>
        public static async Task SendToEach(IList<string> numbers, int sendRate, string countryCode, string span,
            string hexString, string deviceAndPort, string originalContent, int deviceId)
        {
            for (int i = 0; i < numbers.Count; i++)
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
