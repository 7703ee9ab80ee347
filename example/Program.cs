/*
 * Runs a one-instrument window over a simulated UGA. Main opens the connector named on the command
 * line and attaches a dummy instrument to it. It then hands the connector to an example control,
 * which connects, takes up the instrument and starts its threads before the window runs. Closing
 * the window shuts the control down.
 */
using System;
using System.Windows.Forms;
using InstrumentLib;
using UGASingleControl;

namespace UGAExample
{
    /// <summary>
    /// The host's part of a control: graph windows, the IPC pipe and three buttons.
    /// </summary>
    public class CExampleControl : CUGABaseControl
    {
        public CExampleControl()
        {
            AddButton("Start", 0, new EventHandler(OnClickStart));
            AddButton("Wizard", 1, delegate { Wizard(); });
            AddButton("Pressure graph", 2, delegate { bPressureGraph = true; ShowHideGraphs(); });
            InitializePipe();
        }

        /// <summary>
        /// Buttons sit at x 12, 142 and 272 for indices 0 to 2 and are 120 px wide, so the last one
        /// ends at 392, inside the 420 px form.
        /// </summary>
        private void AddButton(string strText, int nIndex, EventHandler onClick)
        {
            Button button = new Button();
            button.Text = strText;
            button.SetBounds(12 + nIndex * 130, 12, 120, 30);
            button.Click += onClick;
            Controls.Add(button);
        }

        protected override CUGAGraph CreatePressureGraph()
        {
            return new CUGAGraph(this, new CylaLin.CylaLin());
        }

        protected override CUGAGraph CreateTemperatureGraph()
        {
            return new CUGAGraph(this, new CylaLin.CylaLin());
        }

        /// <summary>
        /// Hides the graph form instead of closing it, so the form is not disposed.
        /// </summary>
        public override void CloseGraph(object o, EventArgs e)
        {
            ((Form)o).Hide();
        }
    }

    public static class Program
    {
        /// <summary>
        /// Takes the instrument's serial port name from the command line.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            CConnector connector = new CConnector(args[0]);
            // The instrument is not kept in a variable, because its constructor stores it in
            // connector.instrument.
            new CUGADummyInstrument(connector);

            CExampleControl control = new CExampleControl();
            control.ControlName = "UGA1";
            control.Dock = DockStyle.Fill;
            control.Connect(connector);
            control.UpdateInstrument();
            control.StartThreads();

            Form form = new Form();
            form.Text = "UGA example";
            form.ClientSize = new System.Drawing.Size(420, 60);
            form.Controls.Add(control);
            form.FormClosing += delegate { control.ShutDown(); };
            Application.Run(form);
        }
    }
}
