namespace BrineRex.Model
{
    /// <summary>
    /// One part of a received multi-part SMS, held until every part of its id has arrived.
    /// </summary>
    public class RecvSMSModel
    {
        public RecvSMSModel(int id, int total, int index, string content)
        {
            this.id = id;
            this.total = total;
            this.index = index;
            this.content = content;
        }

        public int id { get; set; }

        public int total { get; set; }

        public int index { get; set; }

        public string content { get; set; }
    }
}
