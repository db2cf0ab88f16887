/*
 * A Windows Forms serial-port tester: it opens a port chosen by number and baud rate, sends typed
 * text as ASCII, decimal codes or hex codes, and shows what it receives in the format picked by
 * the radio buttons. The port number and baud rate come from the current user's registry on Load
 * and are written back on each open/close click. Received data, port errors and error messages all
 * reach the read box through textBoxReadAdd. The Test tab splits a hex badge string into a site
 * code and a number.
 */
namespace TestCom
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class TestComForm : Form
    {
        private Button buttonOpen;
        private TextBox textBoxCom;
        private Label label1;
        private GroupBox groupBox1;
        private RadioButton radioButtonHexa;
        private RadioButton radioButtonDec;
        private RadioButton radioButtonAscii;
        private System.IO.Ports.SerialPort serialPort1;
        private TextBox textBoxBaudRate;
        private Label label2;
        private CheckBox checkBoxLineFeed;
        private Button buttonClear;
        private TextBox textBoxRead;
        private Label label3;
        private TabControl tabControl1;
        private TabPage tabPage_recu;
        private Button buttonTest;
        private TabPage tabPageTest;
        private TextBox textBoxTest;
        private ListBox listBoxTest;
        private Panel panel2;
        private Panel panel1;
        private ListBox listBoxSended;
        private Button buttonWrite;
        private Label label5;
        private TextBox textBoxSend;
        private Label label6;
        private Label label4;
        private Button button1;
        private CheckBox checkBoxLinesByLine;
        private Button buttonToDeci;
        private Button buttonToHexa;
        private Button buttonToAscii;
        private IContainer components = null;
        /// <summary>
        /// Port number parsed from textBoxCom. It is set only when the port is opened.
        /// </summary>
        private int _ComBadge;

        public TestComForm()
        {
            this.InitializeComponent();
            // DataReceived is raised on a worker thread rather than the UI thread, which is why
            // textBoxReadAdd marshals through BeginInvoke before touching textBoxRead: it does not
            // wait, as Close on the UI thread waits for that worker.
            this.serialPort1.DataReceived += getSerialBadgeTextIn;
            this.serialPort1.ErrorReceived += getSerialBadgeError;
        }

        /// <summary>
        /// serialPort1 was created with this.components, so disposing the container also disposes,
        /// and so closes, the port.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The designer PortName and BaudRate are overwritten by
        /// buttonOpen_Click before any Open call.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (TestComForm));
            this.buttonOpen = new Button();
            this.textBoxCom = new TextBox();
            this.label1 = new Label();
            this.groupBox1 = new GroupBox();
            this.radioButtonHexa = new RadioButton();
            this.radioButtonDec = new RadioButton();
            this.radioButtonAscii = new RadioButton();
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.textBoxBaudRate = new TextBox();
            this.label2 = new Label();
            this.checkBoxLineFeed = new CheckBox();
            this.buttonClear = new Button();
            this.textBoxRead = new TextBox();
            this.label3 = new Label();
            this.tabControl1 = new TabControl();
            this.tabPage_recu = new TabPage();
            this.panel2 = new Panel();
            this.buttonToDeci = new Button();
            this.buttonToHexa = new Button();
            this.buttonToAscii = new Button();
            this.panel1 = new Panel();
            this.checkBoxLinesByLine = new CheckBox();
            this.button1 = new Button();
            this.listBoxSended = new ListBox();
            this.buttonWrite = new Button();
            this.label5 = new Label();
            this.textBoxSend = new TextBox();
            this.label6 = new Label();
            this.label4 = new Label();
            this.tabPageTest = new TabPage();
            this.listBoxTest = new ListBox();
            this.textBoxTest = new TextBox();
            this.buttonTest = new Button();
            this.groupBox1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage_recu.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tabPageTest.SuspendLayout();
            base.SuspendLayout();
            this.buttonOpen.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.buttonOpen.ForeColor = Color.Red;
            this.buttonOpen.Location = new Point(8, 4);
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.Size = new Size(0x4b, 0x17);
            this.buttonOpen.TabIndex = 0;
            this.buttonOpen.Text = "Ouvrir";
            this.buttonOpen.Click += this.buttonOpen_Click;
            this.textBoxCom.Location = new Point(123, 6);
            this.textBoxCom.Name = "textBoxCom";
            this.textBoxCom.Size = new Size(60, 20);
            this.textBoxCom.TabIndex = 2;
            this.textBoxCom.Text = "3";
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label1.Location = new Point(0x59, 8);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x22, 0x10);
            this.label1.TabIndex = 3;
            this.label1.Text = "com";
            this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Controls.Add(this.radioButtonHexa);
            this.groupBox1.Controls.Add(this.radioButtonDec);
            this.groupBox1.Controls.Add(this.radioButtonAscii);
            this.groupBox1.Location = new Point(8, 0x21);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(0x255, 0x2a);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Format de l'envoi ou de la reception";
            this.radioButtonHexa.AutoSize = true;
            this.radioButtonHexa.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.radioButtonHexa.Location = new Point(209, 0x10);
            this.radioButtonHexa.Name = "radioButtonHexa";
            this.radioButtonHexa.Size = new Size(0x3a, 20);
            this.radioButtonHexa.TabIndex = 2;
            this.radioButtonHexa.Text = "Hexa";
            this.radioButtonHexa.UseVisualStyleBackColor = true;
            this.radioButtonDec.AutoSize = true;
            this.radioButtonDec.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.radioButtonDec.Location = new Point(0x18c, 0x10);
            this.radioButtonDec.Name = "radioButtonDec";
            this.radioButtonDec.Size = new Size(0x4c, 20);
            this.radioButtonDec.TabIndex = 1;
            this.radioButtonDec.Text = "Décimal";
            this.radioButtonDec.UseVisualStyleBackColor = true;
            this.radioButtonAscii.AutoSize = true;
            this.radioButtonAscii.Checked = true;
            this.radioButtonAscii.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.radioButtonAscii.Location = new Point(30, 0x10);
            this.radioButtonAscii.Name = "radioButtonAscii";
            this.radioButtonAscii.Size = new Size(0x37, 20);
            this.radioButtonAscii.TabIndex = 0;
            this.radioButtonAscii.TabStop = true;
            this.radioButtonAscii.Text = "Ascii";
            this.radioButtonAscii.UseVisualStyleBackColor = true;
            this.serialPort1.BaudRate = 0x4b0;
            this.serialPort1.PortName = "COM8";
            this.textBoxBaudRate.Location = new Point(240, 7);
            this.textBoxBaudRate.Name = "textBoxBaudRate";
            this.textBoxBaudRate.Size = new Size(0x51, 20);
            this.textBoxBaudRate.TabIndex = 7;
            this.textBoxBaudRate.Text = "9600";
            this.label2.AutoSize = true;
            this.label2.Location = new Point(0xc2, 11);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x29, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Vitesse";
            this.checkBoxLineFeed.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.checkBoxLineFeed.AutoSize = true;
            this.checkBoxLineFeed.Location = new Point(0x170, 3);
            this.checkBoxLineFeed.Name = "checkBoxLineFeed";
            this.checkBoxLineFeed.Size = new Size(0x8b, 0x11);
            this.checkBoxLineFeed.TabIndex = 9;
            this.checkBoxLineFeed.Text = "Ajouter un Saut de ligne";
            this.checkBoxLineFeed.UseVisualStyleBackColor = true;
            this.buttonClear.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonClear.Location = new Point(0x20e, 1);
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.Size = new Size(50, 0x15);
            this.buttonClear.TabIndex = 10;
            this.buttonClear.Text = "Effacer";
            this.buttonClear.UseVisualStyleBackColor = true;
            this.buttonClear.Click += this.buttonClear_Click;
            this.textBoxRead.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxRead.ForeColor = Color.Red;
            this.textBoxRead.HideSelection = false;
            this.textBoxRead.Location = new Point(5, 0x16);
            this.textBoxRead.Multiline = true;
            this.textBoxRead.Name = "textBoxRead";
            this.textBoxRead.Size = new Size(0x237, 0xb8);
            this.textBoxRead.TabIndex = 11;
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label3.Location = new Point(10, 3);
            this.label3.Name = "label3";
            this.label3.Size = new Size(150, 0x10);
            this.label3.TabIndex = 13;
            this.label3.Text = "Recu sur le port com";
            this.tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tabControl1.Controls.Add(this.tabPage_recu);
            this.tabControl1.Controls.Add(this.tabPageTest);
            this.tabControl1.Location = new Point(10, 0x4f);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(0x257, 510);
            this.tabControl1.TabIndex = 0x13;
            this.tabPage_recu.Controls.Add(this.panel2);
            this.tabPage_recu.Controls.Add(this.panel1);
            this.tabPage_recu.Location = new Point(4, 0x16);
            this.tabPage_recu.Name = "tabPage_recu";
            this.tabPage_recu.Padding = new Padding(3);
            this.tabPage_recu.Size = new Size(0x24f, 0x1e4);
            this.tabPage_recu.TabIndex = 0;
            this.tabPage_recu.Text = "Transfert";
            this.tabPage_recu.UseVisualStyleBackColor = true;
            this.panel2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panel2.BackColor = SystemColors.ActiveCaption;
            this.panel2.Controls.Add(this.buttonToDeci);
            this.panel2.Controls.Add(this.buttonToHexa);
            this.panel2.Controls.Add(this.buttonToAscii);
            this.panel2.Controls.Add(this.checkBoxLineFeed);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.buttonClear);
            this.panel2.Controls.Add(this.textBoxRead);
            this.panel2.Location = new Point(3, 0xf9);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(0x243, 0xe5);
            this.panel2.TabIndex = 20;
            this.buttonToDeci.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonToDeci.Location = new Point(0x19c, 0xce);
            this.buttonToDeci.Name = "buttonToDeci";
            this.buttonToDeci.Size = new Size(0x36, 0x15);
            this.buttonToDeci.TabIndex = 0x10;
            this.buttonToDeci.Text = "To deci";
            this.buttonToDeci.UseVisualStyleBackColor = true;
            this.buttonToDeci.Click += this.buttonConvert_Click;
            this.buttonToHexa.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonToHexa.Location = new Point(0x1d1, 0xce);
            this.buttonToHexa.Name = "buttonToHexa";
            this.buttonToHexa.Size = new Size(0x39, 0x15);
            this.buttonToHexa.TabIndex = 15;
            this.buttonToHexa.Text = "To Hexa";
            this.buttonToHexa.UseVisualStyleBackColor = true;
            this.buttonToHexa.Click += this.buttonConvert_Click;
            this.buttonToAscii.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonToAscii.Location = new Point(520, 0xce);
            this.buttonToAscii.Name = "buttonToAscii";
            this.buttonToAscii.Size = new Size(0x36, 0x15);
            this.buttonToAscii.TabIndex = 14;
            this.buttonToAscii.Text = "To Ascii";
            this.buttonToAscii.UseVisualStyleBackColor = true;
            this.buttonToAscii.Click += this.buttonConvert_Click;
            this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panel1.BackColor = Color.DarkSeaGreen;
            this.panel1.Controls.Add(this.checkBoxLinesByLine);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.listBoxSended);
            this.panel1.Controls.Add(this.buttonWrite);
            this.panel1.Controls.Add(this.label5);
            this.panel1.Controls.Add(this.textBoxSend);
            this.panel1.Controls.Add(this.label6);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Location = new Point(3, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(0x243, 0xef);
            this.panel1.TabIndex = 0x13;
            this.checkBoxLinesByLine.AutoSize = true;
            this.checkBoxLinesByLine.Checked = true;
            this.checkBoxLinesByLine.CheckState = CheckState.Checked;
            this.checkBoxLinesByLine.Location = new Point(0x141, 11);
            this.checkBoxLinesByLine.Name = "checkBoxLinesByLine";
            this.checkBoxLinesByLine.Size = new Size(0x5f, 0x11);
            this.checkBoxLinesByLine.TabIndex = 0x13;
            this.checkBoxLinesByLine.Text = "Ligne par ligne";
            this.checkBoxLinesByLine.UseVisualStyleBackColor = true;
            this.button1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.button1.Location = new Point(522, 9);
            this.button1.Name = "button1";
            this.button1.Size = new Size(50, 0x15);
            this.button1.TabIndex = 0x12;
            this.button1.Text = "Effacer";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += this.button1_Click;
            this.listBoxSended.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.listBoxSended.BackColor = SystemColors.ScrollBar;
            this.listBoxSended.FormattingEnabled = true;
            this.listBoxSended.Location = new Point(5, 190);
            this.listBoxSended.Name = "listBoxSended";
            this.listBoxSended.Size = new Size(0x235, 0x2b);
            this.listBoxSended.TabIndex = 0x10;
            this.buttonWrite.BackColor = Color.Silver;
            this.buttonWrite.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.buttonWrite.Location = new Point(0xc0, 2);
            this.buttonWrite.Name = "buttonWrite";
            this.buttonWrite.Size = new Size(0x6f, 0x1c);
            this.buttonWrite.TabIndex = 4;
            this.buttonWrite.Text = "Envoyer";
            this.buttonWrite.UseVisualStyleBackColor = false;
            this.buttonWrite.Click += this.buttonWrite_Click;
            this.label5.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label5.AutoSize = true;
            this.label5.Location = new Point(0x11a, 158);
            this.label5.Name = "label5";
            this.label5.Size = new Size(0x120, 0x1a);
            this.label5.TabIndex = 15;
            this.label5.Text = "Nota : Si hexa ou decimal, séparer les codes par un espace\r\n\"ab\" en  ascii -> \"97 98\" en décimal -> \"61 62\" en hexa\r\n";
            this.textBoxSend.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxSend.ForeColor = Color.Red;
            this.textBoxSend.Location = new Point(2, 0x1c);
            this.textBoxSend.Multiline = true;
            this.textBoxSend.Name = "textBoxSend";
            this.textBoxSend.Size = new Size(0x23a, 0x7e);
            this.textBoxSend.TabIndex = 5;
            this.textBoxSend.Text = "essai";
            this.textBoxSend.Enter += this.textBoxSend_Enter;
            this.label6.AutoSize = true;
            this.label6.Location = new Point(0x12, 0xab);
            this.label6.Name = "label6";
            this.label6.Size = new Size(0x85, 13);
            this.label6.TabIndex = 0x11;
            this.label6.Text = "Chaines envoyées en ascii";
            this.label4.AutoSize = true;
            this.label4.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label4.Location = new Point(2, 9);
            this.label4.Name = "label4";
            this.label4.Size = new Size(184, 0x10);
            this.label4.TabIndex = 14;
            this.label4.Text = "A envoyer sur le port com";
            this.tabPageTest.Controls.Add(this.listBoxTest);
            this.tabPageTest.Controls.Add(this.textBoxTest);
            this.tabPageTest.Controls.Add(this.buttonTest);
            this.tabPageTest.Location = new Point(4, 0x16);
            this.tabPageTest.Name = "tabPageTest";
            this.tabPageTest.Size = new Size(0x24f, 0x1e4);
            this.tabPageTest.TabIndex = 2;
            this.tabPageTest.Text = "Test";
            this.tabPageTest.UseVisualStyleBackColor = true;
            this.listBoxTest.FormattingEnabled = true;
            this.listBoxTest.Location = new Point(14, 0x44);
            this.listBoxTest.Name = "listBoxTest";
            this.listBoxTest.Size = new Size(0xc5, 160);
            this.listBoxTest.TabIndex = 20;
            this.textBoxTest.Location = new Point(14, 0x19);
            this.textBoxTest.Name = "textBoxTest";
            this.textBoxTest.Size = new Size(0xa8, 20);
            this.textBoxTest.TabIndex = 0x13;
            this.textBoxTest.Text = "0A02FFFEBA";
            this.buttonTest.Location = new Point(0xbc, 0x17);
            this.buttonTest.Name = "buttonTest";
            this.buttonTest.Size = new Size(0x4b, 0x17);
            this.buttonTest.TabIndex = 0x12;
            this.buttonTest.Text = "Test";
            this.buttonTest.UseVisualStyleBackColor = true;
            this.buttonTest.Click += this.buttonTest_Click;
            base.AutoScaleBaseSize = new Size(5, 13);
            base.ClientSize = new Size(0x263, 0x252);
            base.Controls.Add(this.tabControl1);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.textBoxBaudRate);
            base.Controls.Add(this.groupBox1);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.textBoxCom);
            base.Controls.Add(this.buttonOpen);
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.Name = "TestComForm";
            this.Text = "Test com";
            base.Load += this.TestComForm_Load;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage_recu.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tabPageTest.ResumeLayout(false);
            this.tabPageTest.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        [STAThread]
        private static void Main()
        {
            Application.Run(new TestComForm());
        }
        
        /// <summary>
        /// Toggles the port. Both text boxes are saved to the registry before the branch, so they
        /// are stored even when closing or when parsing then fails. For example, "3" becomes
        /// "COM3". A parse or Open failure is shown in a message box and leaves the button on
        /// "Ouvrir". Name and rate are assigned only while closed, since SerialPort rejects a new
        /// PortName on an open port.
        /// </summary>
        private void buttonOpen_Click(object sender, EventArgs e)
        {
            try
            {
                DMI.DMIRegistryFunctions.saveValueToHKCUApplication("com", textBoxCom.Text);
                DMI.DMIRegistryFunctions.saveValueToHKCUApplication("comBaudRate", textBoxBaudRate.Text);

                if (this.serialPort1.IsOpen)
                {
                    this.serialPort1.Close();
                    this.buttonOpen.Text = "Ouvrir";
                    this.buttonOpen.ForeColor = Color.Red;
                }
                else
                {
                    this._ComBadge = Int32.Parse(this.textBoxCom.Text);
                    this.serialPort1.PortName = "COM" + this._ComBadge.ToString();
                    this.serialPort1.BaudRate = Int32.Parse(this.textBoxBaudRate.Text);
                    this.serialPort1.Open();
                    this.buttonOpen.Text = "Fermer";
                    this.buttonOpen.ForeColor = Color.Green;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// ReadExisting returns only what is buffered now, so one device message can arrive over
        /// several events. Each chunk is converted and appended on its own, and with line feed
        /// checked every chunk gets its own newline. In Ascii mode the data is appended unchanged.
        /// </summary>
        private void getSerialBadgeTextIn(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            try
            {
                string data = serialPort1.ReadExisting();
                if (radioButtonHexa.Checked == true)
                {
                    data = DMI.DMIConvert.AsciiStringToHexaString(data, true);
                }
                else if (radioButtonDec.Checked == true)
                {
                    data = DMI.DMIConvert.AsciiStringToDecimalString(data, true);
                }
                textBoxReadAdd(data);
            }
            catch (Exception ex)
            {
                DoOnError("erreur getSerialBadgeTextIn " + ex.Message);
            }
        }

        /// <summary>
        /// Both buffers are emptied before reporting, so bytes pending at the moment of the error
        /// are dropped.
        /// </summary>
        private void getSerialBadgeError(object sender, System.IO.Ports.SerialErrorReceivedEventArgs e)
        {
            serialPort1.DiscardInBuffer();
            serialPort1.DiscardOutBuffer();

            string msg = "Erreur port Com lecture badge ";
            try
            {
                if (e != null)
                {
                    msg += "(" + e.EventType.ToString() + ")";
                }
            }
            catch
            {
            }

            DoOnError(msg);
        }

        private void DoOnError(string msgError)
        {
            textBoxReadAdd(msgError);
        }

        /// <summary>
        /// Off the UI thread this re-posts itself with the same value. That second call runs on the
        /// UI thread and takes the append branch.
        /// </summary>
        private void textBoxReadAdd(string val)
        {
            if (this.textBoxRead.InvokeRequired == true)
            {
                this.BeginInvoke(new SetTextCallback(textBoxReadAdd), val);
            }
            else
            {
                if (this.checkBoxLineFeed.Checked == true)
                {
                    this.textBoxRead.AppendText(val + System.Environment.NewLine);
                }
                else
                {
                    this.textBoxRead.AppendText(val);
                }
            }
        }

        /// <summary>
        /// In line mode each line is written separately and without its terminator, since Lines
        /// strips them. Otherwise the whole text goes out with its embedded CR LF. If a line
        /// throws, the lines before it have already been sent.
        /// </summary>
        private void buttonWrite_Click(object sender, EventArgs e)
        {
            try
            {
                if (checkBoxLinesByLine.Checked == false)
                {
                    sendtext(textBoxSend.Text);
                }
                else
                {
                    foreach (string s in textBoxSend.Lines)
                    {
                        sendtext(s);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Decimal mode turns "97 98" into bytes 97, 98, and hex mode turns "61 62" through
        /// HexToDec into the same bytes. Splitting on single spaces means two adjacent spaces or an
        /// empty line produce an empty entry. In decimal mode that empty entry makes Byte.Parse
        /// throw, as do values over 255. In ASCII mode, characters outside ASCII are encoded as
        /// '?'.
        /// </summary>
        private void sendtext(string text)
        {
            byte[] d = new byte[0];

            string[] decivalues = new string[0];
            if (radioButtonDec.Checked == true)
            {
                decivalues = text.Trim().Split(' ');
                d = new byte[decivalues.Length];
                for (int i = 0; i < decivalues.Length; i++)
                {
                    d[i] = Byte.Parse(decivalues[i]);
                }
            }
            else if (radioButtonHexa.Checked == true)
            {
                decivalues = text.Trim().Split(' ');
                d = new byte[decivalues.Length];
                for (int i = 0; i < decivalues.Length; i++)
                {
                    d[i] = (byte)DMI.DMIConvert.HexToDec(decivalues[i]);
                }
            }
            else if (radioButtonAscii.Checked == true)
            {
                d = System.Text.Encoding.ASCII.GetBytes(text);
            }

            serialPort1.Write(d, 0, d.Length);

            // Runs only after Write succeeds. The log shows the bytes decoded as ASCII, so "97 98"
            // is listed as "ab".
            this.listBoxSended.Items.Add(System.Text.Encoding.ASCII.GetString(d));
        }

        private void buttonClear_Click(object sender, EventArgs e)
        {
            this.textBoxRead.Clear();
        }

        /// <summary>
        /// Clears the box on focus only when it contains that phrase. Any other text the user typed
        /// is kept.
        /// </summary>
        private void textBoxSend_Enter(object sender, EventArgs e)
        {
            if (this.textBoxSend.Text.Contains("hexa ou") == true)
            {
                this.textBoxSend.Text = "";
            }
        }

        public struct BadgeNumSite
        {
            public int codesite;
            public int badgeNum;
        }

        private delegate void SetTextCallback(string text);

        /// <summary>
        /// Keeps the last eight decimal digits of the value HexToDec64 returns and splits them: the
        /// low five digits are the number and the upper three are the site. For example,
        /// 123456789012 gives 56789012, so site 567 and number 89012.
        /// </summary>
        public static BadgeNumSite badgeNumFromBadgeSytel_readOnProxSTID125Khz(string badgeLu)
        {
            long val = DMI.DMIConvert.HexToDec64(badgeLu);
            val = val % (long)Math.Pow(10, 8);
            BadgeNumSite b;
            b.badgeNum = (int)(val % (long)Math.Pow(10, 5));
            b.codesite = (int)(val / (long)Math.Pow(10, 5));
            return b;
        }

        /// <summary>
        /// Lists the full converted value first, then the two parts, so the split can be checked by
        /// eye.
        /// </summary>
        private void buttonTest_Click(object sender, EventArgs e)
        {
            this.listBoxTest.Items.Add(DMI.DMIConvert.HexToDec64(textBoxTest.Text).ToString());
            BadgeNumSite b = badgeNumFromBadgeSytel_readOnProxSTID125Khz(textBoxTest.Text);
            this.listBoxTest.Items.Add("num : " + b.badgeNum.ToString());
            this.listBoxTest.Items.Add("site : " + b.codesite.ToString());
        }
        /// <summary>
        /// Falls back to "0" and "9600" when nothing is stored, replacing the designer text.
        /// </summary>
        private void TestComForm_Load(object sender, EventArgs e)
        {
            try
            {
                this.textBoxCom.Text = DMI.DMIRegistryFunctions.loadValueFromHKCUApplication("com", "0");
                this.textBoxBaudRate.Text = DMI.DMIRegistryFunctions.loadValueFromHKCUApplication("comBaudRate", "9600");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.textBoxSend.Clear();
        }

        /// <summary>
        /// Converts every line of textBoxRead according to which button raised the event and
        /// appends the results after a blank line, keeping the originals. To Ascii first removes
        /// spaces, so "61 62" becomes "6162" and then "ab". strs has one slot per line, so posstr
        /// stays in range.
        /// </summary>
        private void buttonConvert_Click(object sender, EventArgs e)
        {
            string[] strs = new string[this.textBoxRead.Lines.Length];
            int posstr = 0;
            foreach (string s in this.textBoxRead.Lines)
            {
                try
                {
                    string conv = "";
                    if (sender == this.buttonToAscii)
                    {
                        conv = DMI.DMIConvert.HexaStringToAsciiString(DMI.DMIString.RemoveChars(s, new char[]{' '}));
                    }
                    else if (sender == this.buttonToDeci)
                    {
                        conv = DMI.DMIConvert.AsciiStringToDecimalString(s, true);
                    }
                    else if (sender == this.buttonToHexa)
                    {
                        conv = DMI.DMIConvert.AsciiStringToHexaString(s, true);
                    }

                    strs[posstr++] = conv;
                }
                catch (Exception exception)
                {
                    // A line that fails is replaced by its error text, so the remaining lines
                    // still convert.
                    strs[posstr++] = "Erreur " + exception.Message;
                }
            }
            textBoxRead.AppendText(System.Environment.NewLine);
            foreach (string s in strs)
            {
                textBoxRead.AppendText(s + System.Environment.NewLine);
            }
        }
    }
}
