using System.Diagnostics;
using BackOffice;
using Xunit;

// both tests of this project start the back office on the one port that a local activation code maps to
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelfCheckout.Tests
{
    /// <summary>Starts of the kiosk as separate processes (its container is a static: one kiosk per process): the built Host
    /// with its own data folder, fed input lines on stdin while its screens are read from stdout.</summary>
    public class KioskStartTests
    {
        sealed class Kiosk
        {
            readonly Process _process;
            readonly System.Text.StringBuilder _output = new();

            public Kiosk(string data)
            {
                var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet",
                    Path.Combine(AppContext.BaseDirectory, "Lantetec.SelfCheckout.Host.dll"))
                { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
                start.Environment["XDG_DATA_HOME"] = data;
                _process = Process.Start(start);
                _process.OutputDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
                _process.BeginOutputReadLine();
                _process.BeginErrorReadLine();
            }

            public string Output { get { lock (_output) return _output.ToString(); } }

            string Screen => Output.Substring(Math.Max(0, Output.LastIndexOf("=== ")));

            /// <summary>"wait &lt;text&gt;" until the last screen shows the text, "gone &lt;text&gt;" until it does not; other lines are input.</summary>
            public void Run(params string[] steps)
            {
                foreach (var step in steps)
                {
                    if (!step.StartsWith("wait ") && !step.StartsWith("gone ")) { _process.StandardInput.WriteLine(step); continue; }
                    var (text, shown) = (step.Substring(5), step.StartsWith("wait "));
                    for (var waited = 0; waited < 30000 && Screen.Contains(text) != shown; waited += 100) Thread.Sleep(100);
                    Assert.True(Screen.Contains(text) == shown, $"{step}: not so\n{Output}");
                }
            }

            public bool Exited() => _process.WaitForExit(30000);
        }

        [Fact]
        public async Task Airport_kiosk_idle_boarding_pass_flight_number_delete_line_settings_second_start_and_no_default_user()
        {
            await using var backOffice = await BackOfficeServer.Start(62051);
            var data = Directory.CreateTempSubdirectory("sco").FullName;

            // seed device 10 has an airport code: home is Idle
            var kiosk = new Kiosk(data);
            kiosk.Run("wait Activation code", "type CodeEntry 01000011", "tap ActivateButton", "wait === IdlePage",
                "scan 26837847", "wait === SettingsPage", "back", "wait === IdlePage",
                "tap FlightNumberButton", "wait === InputDialogPage", "type AF 1241", "wait === SalePage", "wait AF1241",
                "scan 8710000000010", "scan 8710000000011", "wait [€ 5.70]", "tap Coffee", "tap DeleteLine", "wait Remove the selected line",
                "Yes", "wait [€ 2.50]", "gone Coffee", "tap Cancel", "wait === IdlePage",
                "scan M1DOE/JOHN            EABC123 AMSLHRKL 1001 100Y012A0001 100", "wait === SalePage", "wait KL1001", "quit");
            Assert.True(kiosk.Exited());

            // the same data folder again: registered, straight home
            kiosk = new Kiosk(data);
            kiosk.Run("wait === IdlePage", "quit");
            Assert.True(kiosk.Exited());
            Assert.DoesNotContain("ActivationPage", kiosk.Output);
            Assert.Empty(Directory.GetFiles(data, "preferences.Token_Space.json", SearchOption.AllDirectories)); // the token and database password only in secure storage

            // seed device 11 has no default user: the message, and the kiosk ends itself
            kiosk = new Kiosk(Directory.CreateTempSubdirectory("sco").FullName);
            kiosk.Run("wait Activation code", "type CodeEntry 01000012", "tap ActivateButton", "wait has no default user");
            Assert.True(kiosk.Exited());
        }
    }
}
