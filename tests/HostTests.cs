using Xunit;

namespace Resto.Front.Api.ExciseStampControlPlugin.Tests
{
    public class HostTests : PluginHarness
    {
        [Fact]
        public void StartRegistersTheChequeProcessorFiveOperationsAndTwoHandlers()
        {
            Assert.Contains("notification: The plug-in started successfully", Output.ToString());
            Assert.Equal(1 + 5 + 2, Host.Registrations);
        }
    }
}
