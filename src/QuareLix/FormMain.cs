/*
 * Gives a window for talking to the device over a chosen COM port through one ClassDeviceAccess.
 * Each button handler first checks the connection. Config mode sends the magic key. Read shows all
 * settings as text. Write parses the edited text, sends it back and asks the device to save.
 */
using System;
using System.Windows.Forms;
using PriroVan;

namespace QuareLix
{
    public partial class FormMain : Form
    {
        /// <summary>
        /// The one instance all handlers share, so the connection opened by Connect is the one Read
        /// and Write use.
        /// </summary>
        private ClassDeviceAccess devAccess = new ClassDeviceAccess();

        public FormMain()
        {
            InitializeComponent();
            comboBoxPorts.Items.AddRange(devAccess.EnumComPorts());
            buttonConnect.Text = Resources.strConnect;
        }

        private bool IsConnected()
        {
            if (devAccess.conState == DevConnectionState.Connected)
                return true;
            // Called before every device action, so the user gets this message instead of a failed
            // command.
            MessageBox.Show(Resources.strSerialPortConError);
            return false;
        }

        private void buttonConnect_Click(object sender, EventArgs e)
        {
            if (devAccess.conState != DevConnectionState.Connected)
            {
                // The button label changes only when the connection really opened, which keeps it
                // matching conState.
                if (devAccess.Connect((string)comboBoxPorts.SelectedItem))
                    buttonConnect.Text = Resources.strDisconnect;
            }
            else
            {
                devAccess.Disconnect();
                buttonConnect.Text = Resources.strConnect;
            }
        }

        private void buttonConfigMode_Click(object sender, EventArgs e)
        {
            if (IsConnected())
                devAccess.sentMagicKey();
        }

        private void buttonRead_Click(object sender, EventArgs e)
        {
            if (!IsConnected())
                return;
            deviceSettingsStr settings = devAccess.ReadSettingsFromDevice();
            // A default deviceSettingsStr has a null freq, so nothing is shown unless the read
            // filled the arrays.
            if (settings.freq != null)
                textBoxSettings.Text = devAccess.GetAllSettingsAsString(settings, true, true);
        }

        private void buttonWrite_Click(object sender, EventArgs e)
        {
            if (!IsConnected())
                return;
            // The box text is parsed and then rebuilt from the struct, so only lines the parser
            // maps to fields are sent.
            deviceSettingsStr settings = devAccess.String2DevSettings(string.Join("\r\n", textBoxSettings.Lines));
            devAccess.SendCommand(devAccess.GetAllSettingsAsString(settings, false, true));
            // Sent after the settings so the device stores the values just written.
            devAccess.SendCommand("{ParSave}");
        }
    }
}
