namespace BrineRex.Model
{
    /// <summary>
    /// The message text of a send form; the same as SendSMSInSMSModel.
    /// </summary>
    public class SMSModel : SendSMSInSMSModel
    {
    }
}
