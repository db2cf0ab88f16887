/*
 * Drives the main window through FormDriver to check start-up defaults, settings restored from the
 * registry, the badge test tab, the receive-box conversion buttons, and the clear buttons with the
 * send-box hint. Settings live in the real per-user registry key, so a value saved by one test
 * stays for later ones unless a test deletes the key. Each test opens its own form and disposes it
 * at the end of its using block.
 */
namespace TestCom.Tests
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using Xunit;

    public class FormTests
    {
        [Fact]
        public void StartOpensTheWindowWithDefaultSettingsWhereNoneAreStored()
        {
            // Under Mono the program's own assembly names the key: Software\TestCom.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\TestCom", false);
            // With the key gone, the form must fall back to port 0 and 9600 baud.
            using (TestComForm form = FormDriver.Show())
            {
                Assert.True(form.Visible);
                Assert.Equal("Test com", form.Text);
                TabControl tabs = FormDriver.Find<TabControl>(form, "tabControl1");
                Assert.Equal(new[] { "Transfert", "Test" }, tabs.TabPages.Cast<TabPage>().Select(page => page.Text));
                Assert.Equal("0", FormDriver.Find<TextBox>(form, "textBoxCom").Text);
                Assert.Equal("9600", FormDriver.Find<TextBox>(form, "textBoxBaudRate").Text);
            }
        }

        [Fact]
        public void SavedPortAndSpeedAreShownAtTheNextLoad()
        {
            // Written under the names com and comBaudRate, which the next form shows in its port
            // and speed boxes.
            DMI.DMIRegistryFunctions.saveValueToHKCUApplication("com", "5");
            DMI.DMIRegistryFunctions.saveValueToHKCUApplication("comBaudRate", "19200");
            using (TestComForm form = FormDriver.Show())
            {
                Assert.Equal("5", FormDriver.Find<TextBox>(form, "textBoxCom").Text);
                Assert.Equal("19200", FormDriver.Find<TextBox>(form, "textBoxBaudRate").Text);
            }
        }

        [Fact]
        public void BadgeTestShowsTheNumberThenBadgeAndSite()
        {
            using (TestComForm form = FormDriver.Show())
            {
                // Index 1 is the Test tab, selected before typing as a user would.
                FormDriver.Find<TabControl>(form, "tabControl1").SelectedIndex = 1;
                // Hex 499602D2 is 1234567890; the expected list is that number, then its last five
                // digits 67890, then the three digits before them, 345.
                FormDriver.Find<TextBox>(form, "textBoxTest").Text = "499602D2";
                FormDriver.Click(form, "buttonTest");
                Assert.Equal(new[] { "1234567890", "num : 67890", "site : 345" }, FormDriver.Find<ListBox>(form, "listBoxTest").Items.Cast<string>());
            }
        }

        [Fact]
        public void ConvertButtonsAppendEachReceivedLineConverted()
        {
            using (TestComForm form = FormDriver.Show())
            {
                // The lone "6" is not a whole hex pair, so its line starts with Erreur; only the
                // first word of each appended line is compared.
                Assert.Equal(new[] { "ab", "Erreur" }, Convert(form, "buttonToAscii", "61 62", "6").Select(line => line.Split(' ')[0]));
                Assert.Equal(new[] { "97 98" }, Convert(form, "buttonToDeci", "ab"));
                Assert.Equal(new[] { "61 62" }, Convert(form, "buttonToHexa", "ab"));
            }
        }

        [Fact]
        public void EffacerClearsItsOwnBoxAndEnteringClearsOnlyTheHint()
        {
            using (TestComForm form = FormDriver.Show())
            {
                TextBox read = FormDriver.Find<TextBox>(form, "textBoxRead");
                TextBox send = FormDriver.Find<TextBox>(form, "textBoxSend");
                read.Text = "recu";
                send.Text = "essai";
                FormDriver.Click(form, "buttonClear");
                Assert.Equal("", read.Text);
                Assert.Equal("essai", send.Text);
                // button1 is the send box's own clear, separate from Effacer.
                FormDriver.Click(form, "button1");
                Assert.Equal("", send.Text);

                send.Text = "essai";
                // Moving focus away and back makes the send box run its entering handler; ordinary
                // text must survive it.
                read.Focus();
                send.Focus();
                Assert.Equal("essai", send.Text);
                // Only this hint text is erased on entering.
                send.Text = "codes hexa ou decimal";
                read.Focus();
                send.Focus();
                Assert.Equal("", send.Text);
            }
        }

        /// <summary>
        /// Puts the lines in textBoxRead, clicks the button and returns the lines it appended.
        /// </summary>
        private static string[] Convert(Form form, string buttonName, params string[] lines)
        {
            TextBox read = FormDriver.Find<TextBox>(form, "textBoxRead");
            // Joined with line breaks so that each input is one line of the receive box.
            read.Text = String.Join(Environment.NewLine, lines);
            FormDriver.Click(form, buttonName);
            // The button appends after the input lines, so skipping them leaves only its output;
            // empty lines left by the line breaks are dropped.
            return read.Lines.Skip(lines.Length).Where(line => line != "").ToArray();
        }
    }
}
