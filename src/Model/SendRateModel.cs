namespace BrineRex.Model
{
    /// <summary>
    /// One entry of the send-rate list: seconds between two numbers, and its label.
    /// </summary>
    public class SendRateModel
    {
        public SendRateModel(int rate, string rateName)
        {
            Rate = rate;
            RateName = rateName;
        }

        public int Rate { get; set; }

        public string RateName { get; set; }
    }
}
