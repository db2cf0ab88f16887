/*
 * Opens the form set to port 3 at 9600 baud, with a second SerialPort on the device end, then
 * checks opening and closing, sending in ASCII, decimal and hex, the stop on a bad decimal item,
 * how received bytes are shown and how port errors are logged. Incoming data and errors reach the
 * form by calling the private serialPort1's internal raise methods through reflection. xUnit
 * builds a new instance for each test and calls Dispose afterwards, so every test has its own form
 * and device.
 */
namespace TestCom.Tests
{
    using System;
    using System.Drawing;
    using System.IO.Ports;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using Xunit;

    /// <summary>
    /// Runs against the stand-in device of stubs/serial-device.sh: port 3 is the file COM3 in the
    /// working folder, and the test talks to the other end, "device", through a second SerialPort.
    /// </summary>
    public class SerialPortTests : IDisposable
    {
        /// <summary>
        /// The form under test; its port is reached through Port.
        /// </summary>
        private readonly TestComForm form;
        /// <summary>
        /// The far end of the link: what the form writes is read here, and what is written here
        /// reaches the form.
        /// </summary>
        private readonly SerialPort device;

        /// <summary>
        /// Fills in port 3 and 9600 baud before any test clicks Ouvrir, and opens the device end
        /// first so bytes the form sends can be read back.
        /// </summary>
        public SerialPortTests()
        {
            this.form = FormDriver.Show();
            FormDriver.Find<TextBox>(this.form, "textBoxCom").Text = "3";
            FormDriver.Find<TextBox>(this.form, "textBoxBaudRate").Text = "9600";
            this.device = new SerialPort("device", 9600);
            // Each Read in ReadDevice throws after two seconds without data, so a missing byte
            // fails the test instead of hanging it.
            this.device.ReadTimeout = 2000;
            this.device.Open();
        }

        public void Dispose()
        {
            this.device.Dispose();
            this.form.Dispose();
        }

        private SerialPort Port
        {
            // serialPort1 is private, so it is read by reflection on each access, giving the port
            // object the form holds at that moment.
            get { return (SerialPort)typeof(TestComForm).GetField("serialPort1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this.form); }
        }

        [Fact]
        public void OuvrirOpensPortThreeAndFermerClosesIt()
        {
            Button open = FormDriver.Find<Button>(this.form, "buttonOpen");
            open.PerformClick();
            Assert.True(this.Port.IsOpen);
            Assert.Equal("COM3", this.Port.PortName);
            // Text and colour are compared together as one tuple: open shows Fermer in green.
            Assert.Equal(("Fermer", Color.Green), (open.Text, open.ForeColor));

            open.PerformClick();
            Assert.False(this.Port.IsOpen);
            Assert.Equal(("Ouvrir", Color.Red), (open.Text, open.ForeColor));

            // A port number that is not a number makes opening fail: exactly one message box, the
            // port stays closed and the button keeps Ouvrir.
            FormDriver.Find<TextBox>(this.form, "textBoxCom").Text = "trois";
            Assert.Equal(1, FormDriver.ClosingMessageBoxes(this.form, open.PerformClick));
            Assert.False(this.Port.IsOpen);
            Assert.Equal("Ouvrir", open.Text);
        }

        [Fact]
        public void EnvoyerSendsInEachFormatWholeOrLineByLine()
        {
            this.Open();
            string twoLines = "ab" + Environment.NewLine + "c";
            // ASCII sent whole: the text, line break included, reaches the device as is and is
            // listed once.
            this.Send("radioButtonAscii", false, twoLines);
            Assert.Equal(twoLines, this.ReadDevice(twoLines.Length));
            // Decimal codes 97 and 98 become the bytes a and b.
            this.Send("radioButtonDec", true, "97 98");
            Assert.Equal("ab", this.ReadDevice(2));
            // Hex line by line: each line is sent and listed on its own, adding ab and c to the
            // list.
            this.Send("radioButtonHexa", true, "61 62" + Environment.NewLine + "63");
            Assert.Equal("abc", this.ReadDevice(3));
            Assert.Equal(new[] { twoLines, "ab", "ab", "c" }, FormDriver.Find<ListBox>(this.form, "listBoxSended").Items.Cast<string>());
        }

        [Fact]
        public void BadDecimalItemShowsTheMessageAndStopsTheRemainingLines()
        {
            this.Open();
            // The second line holds two spaces in a row; the test expects one message box for it,
            // after the first line went out and before the third.
            int boxes = FormDriver.ClosingMessageBoxes(this.form, () => this.Send("radioButtonDec", true, "97" + Environment.NewLine + "98  99" + Environment.NewLine + "100"));
            Assert.Equal(1, boxes);
            Assert.Equal("a", this.ReadDevice(1));
            // The pause gives any late bytes from the stopped lines time to arrive, so a zero
            // count below means they were never sent.
            Thread.Sleep(200);
            Assert.Equal(0, this.device.BytesToRead);
            Assert.Equal(new[] { "a" }, FormDriver.Find<ListBox>(this.form, "listBoxSended").Items.Cast<string>());
        }

        [Fact]
        public void ReceivedBytesShowAsTheyAreOrAsHexCodesWithOptionalLineFeed()
        {
            this.Open();
            TextBox read = FormDriver.Find<TextBox>(this.form, "textBoxRead");
            // In the default ASCII format the bytes are appended as received, with no line break.
            this.Receive("ab");
            Assert.Equal("ab", read.Text);

            FormDriver.Find<RadioButton>(this.form, "radioButtonHexa").Checked = true;
            FormDriver.Find<CheckBox>(this.form, "checkBoxLineFeed").Checked = true;
            this.Receive("ab");
            // In hex with line feed, each byte becomes its code, codes are separated by spaces and
            // a line break follows.
            Assert.Equal("ab61 62" + Environment.NewLine, read.Text);

            // The port raises DataReceived on a worker thread, which must not wait for the UI
            // thread: Close, on the UI thread, waits for that worker.
            Thread worker = new Thread(() => this.Receive("c"));
            worker.IsBackground = true;
            worker.Start();
            // If the handler waited for the UI thread, which is blocked here in Join, the worker
            // would not finish within two seconds and the assert fails instead of deadlocking.
            Assert.True(worker.Join(2000));
            // Runs any update the handler queued for the UI thread before the text is checked.
            Application.DoEvents();
            Assert.Equal("ab61 62" + Environment.NewLine + "63" + Environment.NewLine, read.Text);
        }

        [Fact]
        public void PortErrorIsLoggedWithItsKind()
        {
            this.Open();
            // SerialError.Frame is the kind expected in parentheses in the logged message.
            this.Raise("OnErrorReceived", typeof(SerialErrorReceivedEventArgs), SerialError.Frame);
            Assert.Equal("Erreur port Com lecture badge (Frame)", FormDriver.Find<TextBox>(this.form, "textBoxRead").Text);
        }

        private void Open()
        {
            FormDriver.Click(this.form, "buttonOpen");
            // Every sending or receiving test relies on the port being open at this point.
            Assert.True(this.Port.IsOpen);
        }

        private void Send(string formatName, bool lineByLine, string text)
        {
            FormDriver.Find<RadioButton>(this.form, formatName).Checked = true;
            // The line-by-line box decides whether the send box goes out whole or one line at a
            // time.
            FormDriver.Find<CheckBox>(this.form, "checkBoxLinesByLine").Checked = lineByLine;
            FormDriver.Find<TextBox>(this.form, "textBoxSend").Text = text;
            FormDriver.Click(this.form, "buttonWrite");
        }

        private string ReadDevice(int count)
        {
            byte[] received = new byte[count];
            // Read may return fewer bytes than asked, so it loops until count bytes have come in
            // or a read times out.
            for (int read = 0; read < count; )
            {
                read += this.device.Read(received, read, count - read);
            }
            // One byte per character, so count bytes give back count characters.
            return Encoding.ASCII.GetString(received);
        }

        /// <summary>
        /// The device sends the text; once it has arrived, the port raises DataReceived as .NET does
        /// on Windows (Mono never raises it on Linux).
        /// </summary>
        private void Receive(string text)
        {
            this.device.Write(text);
            // Polls every 20 ms, at most 100 times (about two seconds), until the port has
            // buffered as many bytes as the text has ASCII characters.
            for (int wait = 0; this.Port.BytesToRead < text.Length && wait < 100; wait++)
            {
                Thread.Sleep(20);
            }
            // Raised only after the bytes are buffered, so the handler finds all of them to read.
            this.Raise("OnDataReceived", typeof(SerialDataReceivedEventArgs), SerialData.Chars);
        }

        /// <summary>
        /// Calls the port's internal OnDataReceived or OnErrorReceived with event arguments made by
        /// their internal constructor.
        /// </summary>
        private void Raise(string methodName, Type argsType, object argsValue)
        {
            // The event argument constructors are not public, hence the non-public binding; the
            // single argument is the error or data kind.
            object args = Activator.CreateInstance(argsType, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { argsValue }, null);
            // Matching on the argument type picks the raise method that takes exactly this event
            // argument type.
            MethodInfo raise = typeof(SerialPort).GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { argsType }, null);
            raise.Invoke(this.Port, new[] { args });
        }
    }
}
