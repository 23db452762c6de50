/*
 * Checks the seeded admin account against the store: CheckUserInfo's second item is 1 for the
 * right password and -1 for a wrong one.
 */
using BrineRex.DataAccess;
using Xunit;

namespace BrineRex.Tests
{
    [Collection("Database")]
    public class LoginTests
    {
        [Fact]
        public void CheckUserInfoAcceptsTheSeededUserAndRefusesAWrongPassword()
        {
            Assert.Equal(1, LocalDataAccess.GetInstance().CheckUserInfo("admin", "admin").Item2);
            Assert.Equal(-1, LocalDataAccess.GetInstance().CheckUserInfo("admin", "wrong").Item2);
        }
    }
}
