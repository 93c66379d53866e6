/*
 * A fixed-layout window that, once shown, fills the top box with the summary from
 * NetworkAddressFinder. Each of its three buttons sends the query box text to one shared
 * WhoisClient and writes the returned string into the result box. The controls are internal so
 * tests can set their text and click the buttons directly.
 */
namespace HostScanner
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    internal class MainForm2 : Form
    {
        internal readonly TextBox addressBox = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Location = new Point(8, 8), Size = new Size(560, 100) };
        internal readonly TextBox queryBox = new TextBox { Location = new Point(60, 116), Width = 200 };
        internal readonly TextBox serverBox = new TextBox { Location = new Point(60, 144), Width = 200 };
        internal readonly CheckBox alternateReferralBox = new CheckBox { Text = "alternate referral", Location = new Point(270, 144), AutoSize = true };
        internal readonly Button whoisButton = new Button { Text = "Whois", Location = new Point(270, 114) };
        internal readonly Button referralsButton = new Button { Text = "Referrals", Location = new Point(350, 114) };
        internal readonly Button registryButton = new Button { Text = "Registry", Location = new Point(430, 114) };
        internal readonly TextBox resultBox = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Location = new Point(8, 174), Size = new Size(560, 240) };
        /// <summary>
        /// One client instance serves all three buttons for the life of the form.
        /// </summary>
        private readonly WhoisClient whoisClient = new WhoisClient();

        public MainForm2()
        {
            Text = "HostScanner";
            ClientSize = new Size(576, 422);
            Controls.AddRange(new Control[]
            {
                addressBox, queryBox, serverBox, alternateReferralBox, whoisButton, referralsButton, registryButton, resultBox,
                new Label { Text = "Query:", Location = new Point(8, 119), AutoSize = true },
                new Label { Text = "Server:", Location = new Point(8, 147), AutoSize = true }
            });
            // Load fires when the form is first shown, so the address summary is built then rather
            // than in the constructor.
            Load += (sender, e) => addressBox.Text = new NetworkAddressFinder().GetAddressSummary();
            whoisButton.Click += WhoisButton_Click;
            // Port 43 is fixed here, so Referrals always contacts the named server on that port;
            // the checkbox state is passed through unchanged.
            referralsButton.Click += (sender, e) => resultBox.Text = whoisClient.QueryWhoisFollowingReferrals(serverBox.Text, queryBox.Text, 43, alternateReferralBox.Checked);
            registryButton.Click += (sender, e) => resultBox.Text = whoisClient.QueryRegistry(queryBox.Text);
        }

        private void WhoisButton_Click(object sender, EventArgs e)
        {
            // Only this handler catches ArgumentException and shows its message; the other two put
            // whatever string the client returns straight into the result box.
            try
            {
                resultBox.Text = whoisClient.QueryWhois(queryBox.Text);
            }
            catch (ArgumentException ex)
            {
                resultBox.Text = ex.Message;
            }
        }
    }
}
