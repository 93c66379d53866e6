namespace HostScanner.Tests
{
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Threading;
    using Xunit;

    public class MainForm2Tests
    {
        /// <summary>
        /// Show raises Load, which fills the address box; constructing the form alone would leave
        /// that box empty.
        /// </summary>
        private static MainForm2 ShowForm()
        {
            MainForm2 form = new MainForm2();
            form.Show();
            return form;
        }

        [Fact]
        public void AddressBoxListsNonLoopbackIPv4Addresses()
        {
            using (MainForm2 form = ShowForm())
            {
                var addresses = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                    .Where(ip => ip.Address.AddressFamily == AddressFamily.InterNetwork)
                    .Select(ip => ip.Address.ToString())
                    .ToList();

                // Fails on a machine with no non-loopback IPv4 address, so an empty list cannot
                // pass the next check vacuously.
                Assert.NotEmpty(addresses);
                Assert.All(addresses, address => Assert.Contains(address, form.addressBox.Text));
            }
        }

        [Fact]
        public void WhoisOnEmptyQueryShowsRefusal()
        {
            using (MainForm2 form = ShowForm())
            {
                form.queryBox.Text = "";
                form.whoisButton.PerformClick();

                // The expected text is the default ArgumentException message in the current
                // culture, so QueryWhois must throw one without a custom message.
                Assert.Equal(new System.ArgumentException().Message, form.resultBox.Text);
            }
        }

        [Fact]
        public void RegistryOutOfReachShowsItsOwnErrorText()
        {
            using (MainForm2 form = ShowForm())
            {
                form.queryBox.Text = "192.0.2.1";
                form.registryButton.PerformClick();

                // The registry handler has no catch, so this passes only if QueryRegistry returns
                // its error as text instead of throwing.
                Assert.Contains("Could not resolve host", form.resultBox.Text);
            }
        }

        [Fact]
        public void ReferralsShowsTheRecordFromTheNamedServer()
        {
            TcpListener otherPort = new TcpListener(IPAddress.Loopback, 0);
            otherPort.Start();
            new Thread(() => WhoisServer.Program.Serve(otherPort)) { IsBackground = true }.Start();
            Assert.Contains("domain:     hostscanner.test", new WhoisClient().QueryWhoisFollowingReferrals("127.0.0.1", "hostscanner.test", ((IPEndPoint)otherPort.LocalEndpoint).Port, false));

            // The form always passes port 43, so a second server must bind that port for the
            // button click to reach it.
            TcpListener listener = WhoisServer.Program.Listen();
            new Thread(() => WhoisServer.Program.Serve(listener)) { IsBackground = true }.Start();

            using (MainForm2 form = ShowForm())
            {
                form.serverBox.Text = "127.0.0.1";
                form.queryBox.Text = "hostscanner.test";
                form.referralsButton.PerformClick();

                Assert.Contains("domain:     hostscanner.test", form.resultBox.Text);
                Assert.Contains("registrar:  Stand-in Registrar", form.resultBox.Text);
                Assert.Contains("status:     active", form.resultBox.Text);
                Assert.Contains("created:    2026-01-01", form.resultBox.Text);
            }
        }
    }
}
