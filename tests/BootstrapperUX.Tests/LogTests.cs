using System.Linq;
using BootstrapperUX.Models;
using Xunit;

namespace BootstrapperUX.Tests
{
    public class LogTests
    {
        [Fact]
        public void Log_FillsPatternsAndKeepsBracesOfPlainText()
        {
            Log.Flush(false);
            Log.Error("Forcing ReturnCode to {0} due to {1}", 7, "blocked extensions");
            Log.Message("ExtensionId {11111111-2222-3333-4444-555555555555} is blocked");

            Assert.Equal(new[] { "Error: Forcing ReturnCode to 7 due to blocked extensions", "ExtensionId {11111111-2222-3333-4444-555555555555} is blocked" },
                Log.Flush(false).Select(message => message.Message));
        }
    }
}
