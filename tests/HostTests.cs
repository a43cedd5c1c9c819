using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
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

        [Fact]
        public void ZeroDaysInTheHostsConfigFileShowsTheErrorAndShutsThePluginDown()
        {
            var bin = Path.GetDirectoryName(typeof(HostTests).Assembly.Location);
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Unique("host"))).FullName;
            File.Copy(Path.Combine(bin, "Example.exe"), Path.Combine(folder, "Example.exe"));
            File.WriteAllText(Path.Combine(folder, "Example.exe.config"),
                File.ReadAllText(Path.Combine(bin, "Example.exe.config")).Replace("<value>30</value>", "<value>0</value>"));
            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(folder, "Example.exe")}\" \"{Path.Combine(folder, "data")}\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables["MONO_PATH"] = bin;

            using (var example = Process.Start(start))
            {
                example.StandardInput.WriteLine("quit");
                example.StandardInput.Close();
                example.ErrorDataReceived += (sender, args) => { };
                example.BeginErrorReadLine();
                var output = example.StandardOutput.ReadToEnd();
                example.WaitForExit();

                Assert.Equal("error: The plug-in failed to start\nplug-in shut down\nunloaded, 0 registrations left\n",
                    output.Replace("\r", ""));
            }
        }

        [Fact]
        public void CultureChangeAppliesTheHostsCultureAndUiCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            var uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Host.ChangeCulture(new CultureInfo("ru-RU"), new CultureInfo("de-DE"));

                Assert.Equal("ru-RU", Thread.CurrentThread.CurrentCulture.Name);
                Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = null;
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public void UnloadReleasesEveryRegistration()
        {
            Host.Unload();

            Assert.Equal(0, Host.Registrations);
        }
    }
}
