/*
 * Plain data holder for a user name and password pair.
 */
namespace BrineRex.DataAccess.DataEntity
{
    public class UserEntity
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
