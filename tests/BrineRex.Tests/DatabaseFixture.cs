using System;
using System.IO;
using Xunit;

// LocalDataAccess keeps one connection to sms.db in the working directory: the tests share it
// and run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrineRex.Tests
{
    /// <summary>
    /// Copies the shipped sms.db into a fresh temporary folder and makes that folder the working
    /// directory before the first database call.
    /// </summary>
    public class DatabaseFixture
    {
        public DatabaseFixture()
        {
            string folder = Path.Combine(Path.GetTempPath(), "BrineRexTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "sms.db"), Path.Combine(folder, "sms.db"));
            Directory.SetCurrentDirectory(folder);
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}
