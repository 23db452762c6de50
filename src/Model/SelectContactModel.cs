/*
 * A contact's Id and display Name, with no change notification.
 */
namespace BrineRex.Model
{
    public class SelectContactModel
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
