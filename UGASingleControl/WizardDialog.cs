/*
 * Lets a user view and edit an instrument's network settings, login and pressure units. On Load
 * the boxes are filled from the instrument's Query calls, and each answer is shown even when the
 * call returns false. OK checks the two address boxes and stores the parsed values in public
 * fields for the caller to read after ShowDialog returns OK. The dialog itself calls no Set
 * method.
 */
using System;
using System.Net;
using System.Windows.Forms;
using InstrumentLib;

namespace UGASingleControl
{
    /// <summary>
    /// Network settings of an instrument. Set instrument before ShowDialog: on Load the boxes show
    /// what it answers. OK takes the IP address and subnet mask only when both parse.
    /// </summary>
    public class WizardDialog : Form
    {
        public CBaseUGAInstrument instrument = null;
        public TextBox Gateway = new TextBox();
        public TextBox LoginName = new TextBox();
        public TextBox Password = new TextBox();
        public IPAddress ipAddress = null;
        public IPAddress SubnetMask = null;
        public PRESSURE_UNITS PressureUnits = PRESSURE_UNITS.TORR;

        private TextBox ipAddressBox = new TextBox();
        private TextBox subnetMaskBox = new TextBox();
        private ComboBox pressureUnitsList = new ComboBox();
        private Button okButton = new Button();
        private Button cancelButton = new Button();

        public WizardDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rows are 30 px apart, with each label 3 px below its box. The sixth box spans y 162 to
        /// 182, so the buttons at y 200 sit below it. Each box takes its label text as its Name.
        /// </summary>
        private void InitializeComponent()
        {
            string[] labels = { "IP address", "Subnet mask", "Gateway", "Login name", "Password", "Pressure units" };
            Control[] boxes = { ipAddressBox, subnetMaskBox, Gateway, LoginName, Password, pressureUnitsList };
            this.SuspendLayout();
            for (int i = 0; i < boxes.Length; i++)
            {
                Label label = new Label();
                label.Text = labels[i];
                label.SetBounds(12, 15 + i * 30, 100, 20);
                boxes[i].Name = labels[i];
                boxes[i].SetBounds(120, 12 + i * 30, 160, 20);
                this.Controls.Add(label);
                this.Controls.Add(boxes[i]);
            }
            Password.UseSystemPasswordChar = true;
            pressureUnitsList.DropDownStyle = ComboBoxStyle.DropDownList;
            pressureUnitsList.Items.AddRange(Enum.GetNames(typeof(PRESSURE_UNITS)));

            okButton.Text = "OK";
            okButton.SetBounds(124, 200, 75, 25);
            okButton.Click += new EventHandler(OnOK);
            cancelButton.Text = "Cancel";
            cancelButton.SetBounds(205, 200, 75, 25);
            cancelButton.DialogResult = DialogResult.Cancel;
            this.Controls.Add(okButton);
            this.Controls.Add(cancelButton);
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;

            this.ClientSize = new System.Drawing.Size(292, 237);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Text = "Network settings";
            this.Load += new EventHandler(OnLoad);
            this.ResumeLayout(false);
        }

        private void OnLoad(object sender, EventArgs e)
        {
            string str;
            instrument.QueryIP(out str);
            ipAddressBox.Text = str;
            instrument.QuerySubnetMask(out str);
            subnetMaskBox.Text = str;
            instrument.QueryGateway(out str);
            Gateway.Text = str;
            instrument.QueryLoginName(out str);
            LoginName.Text = str;
            instrument.QueryPassword(out str);
            Password.Text = str;
            instrument.QueryPressureUnits(out str);
            // The dummy instrument answers with an enum name, which matches one of the list items
            // from Enum.GetNames.
            pressureUnitsList.SelectedItem = str;
        }

        private void OnOK(object sender, EventArgs e)
        {
            if (!IPAddress.TryParse(ipAddressBox.Text, out ipAddress) ||
                !IPAddress.TryParse(subnetMaskBox.Text, out SubnetMask))
            {
                MessageBox.Show("The IP address and the subnet mask must be four numbers separated by dots");
                return;
            }
            if (pressureUnitsList.SelectedItem != null)
            {
                PressureUnits = (PRESSURE_UNITS)Enum.Parse(typeof(PRESSURE_UNITS), (string)pressureUnitsList.SelectedItem);
            }
            // Setting DialogResult closes the modal dialog; after a parse failure the dialog stays
            // open.
            this.DialogResult = DialogResult.OK;
        }
    }
}
