/*
 * Base Windows Forms control for one UGA instrument. It keeps the current connector and its
 * instrument, and owns a worker and a monitor that each get that instrument when started or
 * updated. Connect swaps the connector, and UpdateInstrument then reads it, pushes its instrument
 * to the worker and monitor, and publishes it to a RemoteUGAObj slot chosen from the control name.
 * InitializePipe exposes RemoteUGAObj over IPC remoting. Virtual members that do nothing or return
 * null are hooks for derived controls; the rest are shared helpers for the serial wizard, graph
 * windows, RGA docking, binary reads and pressure text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Windows.Forms;

using InstrumentLib;
using UGAUtilLib;
using CylaLin;
using IPCUGAChannelRemoting;

namespace UGASingleControl {
    public class CUGABaseControl : UserControl {
        #region Variables
        protected TreeNode LastSelectedTreeNode = null;

        protected int LastMiddleX;

        protected IpcChannel ipcChannel = null;

        protected CLogger messagelogger = null;
        protected CDataLogger datalogger = null;

        protected DateTime currentLoggingTime = new DateTime();           

        protected DateTime currentPressureGraphTime = new DateTime();           
        protected DateTime currentTemperatureGraphTime = new DateTime();           
        protected DateTime startPressureGraphTime = new DateTime();           
        protected DateTime startTemperatureGraphTime = new DateTime();           

        protected CUGAGraph pressureGraph = null;
        protected CUGAGraph temperatureGraph = null;

        public int PressureGraphInterval = 5;
        public int TemperatureGraphInterval = 5;

        public bool bPressureGraph = false;            
        public bool bTemperatureGraph = false;

        public bool bEnableRGADocking = false;
        
        protected CylaLin.CylaLin pressureGraphControl = null;
        protected CylaLin.CylaLin temperatureGraphControl = null;
        
        protected UGAUtilLib.RGADockingControl rgaDockingControl = null;

        protected CBaseUGAInstrument _instrument = null;

        protected bool bFirst = true;
        protected bool bNeedScan = true;

        public bool bViewTime = true;
        public bool bViewElapsedTime = true;

        public int LoggingInterval = 5;

        protected CurrentModeType currentMode = CurrentModeType.none;

        protected ColorScheme colorScheme;

        protected ArrayList StatusLedList;

        public bool bSafeShutDown = false;
        
        protected CConnector _connector = null;

        private string _controlName;
        protected string _ipcChannelName;

        public bool bMessageLogging = false;
        public bool bDataLogging = false;

        public PRESSURE_UNITS PressureUnits = PRESSURE_UNITS.TORR;        
        protected CUGAMonitor monitor = null;
        protected CUGAWorker worker = null;
        protected CRGAService rgaservice = null;

        #endregion

        #region members to be overridden
        /// <summary>
        /// Base returns null, so callers get no plot details unless a derived control overrides
        /// this.
        /// </summary>
        public virtual List<PlotDetails> getPressurePlotDetails()
        {
            return null;
        }
        public virtual void setPressurePlotDetails(List<PlotDetails> plotDetails)
        {
        }
        public virtual void setTemperaturePlotDetails(List<PlotDetails> plotDetails)
        {
        }
        public virtual List<PlotDetails> getTemperaturePlotDetails()
        {
            return null;
        }
        #endregion

        #region properties
        public CUGAGraph PressureGraph { get { return pressureGraph; } }
        public CUGAGraph TemperatureGraph { get { return temperatureGraph; } }

        public bool bDockViewPressure = false;
        public bool bDockViewTemperature = false;

        public CBaseUGAInstrument Instrument { get { return _instrument; } }
        #endregion

        #region instrument control stuffs
        public CUGABaseControl() {
        }
        /// <summary>
        /// Derived controls override this to report another type; the base reports UGA.
        /// </summary>
        public virtual ControlType getControlType() { 
            return ControlType.UGA;        
        }

        /// <summary>
        /// Gets the connector associated with this control 
        /// </summary>
        public CConnector Connector { 
            get { return _connector; }
            // Assigning here only stores the reference, with no disconnect or connect; Connect is
            // the path that does both.
            set { _connector = value; }
        }
        /// <summary>
        /// Gets the name of this control
        /// </summary>
        public string ControlName { 
            get { return _controlName; }
            set { _controlName = value; }
        }
        
        /// <summary>
        /// Gets the IPC channel name associated with this control 
        /// </summary>
        public string ipcChannelName { 
            get { return _ipcChannelName; } 
            set { _ipcChannelName = value; }
        }

        public virtual void SetupControl() {
        }
        #endregion

         #region worker monitor threads
        public CUGAWorker Worker { get { return worker; } }        
        #endregion

        #region wizard
        /// <summary>
        /// Runs only when an instrument exists, is connected and uses a serial connector; otherwise
        /// it shows a message and returns without locking the monitor, which must already exist for
        /// the locked path.
        /// </summary>
        public void Wizard() {
            bool b = false;
            if (_instrument != null) {                
                if (_instrument.Connected) {                
                    if (_instrument.Connector.GetConnectorType() == ConnectorType.Serial) {
                        b = true;
                    }
                }
            }
            if (!b) {
                MessageBox.Show("The _instrument must be connected to a serial port \nto use the Wizard");
                return;
            }
            
            // Monitor commands stay locked for the whole wizard so polling does not interleave
            // with the query and set traffic on the serial link. Every exit after this point,
            // an exception from a query or from the dialog too, reaches UnlockUGACommands.
            monitor.LockUGACommands();
            try {

            WizardDialog wizard = new WizardDialog();            

            string strInfo;
            // Each query writes into the same strInfo, so only the last answer remains in it; the
            // wizard reads the instrument itself through wizard.instrument.
            _instrument.QueryGateway(out strInfo);
            _instrument.QueryIP(out strInfo);
            _instrument.QuerySubnetMask(out strInfo);
            _instrument.QueryLoginName(out strInfo);
            _instrument.QueryPassword(out strInfo);

            _instrument.QueryPressureUnits(out strInfo);
            _instrument.QuerySerialNumber(out strInfo);            

            wizard.instrument = _instrument;            
            
            // Settings are written back only on OK; cancelling leaves the instrument unchanged.
            if (DialogResult.OK == wizard.ShowDialog()) {
                _instrument.SetGateway(wizard.Gateway.Text);
                _instrument.SetIP(wizard.ipAddress.ToString());
                _instrument.SetSubnetMask(wizard.SubnetMask.ToString());
                _instrument.SetLoginName(wizard.LoginName.Text);
                _instrument.SetPassword(wizard.Password.Text);
                _instrument.SetPressureUnits(wizard.PressureUnits);
            }
            } finally {
                monitor.UnlockUGACommands();
            }
        }

        #endregion
        

        #region other stuffs
        /// <summary>
        /// Threads are stopped before disconnecting. The result is true when there is no instrument
        /// or it is not connected; otherwise it is the result of Disconnect.
        /// </summary>
        public bool ShutDown() {
            StopThreads();            

            bool b = true;
            if (_instrument != null) {                
                if (_instrument.Connected) {
                    b = _instrument.Disconnect();
                }
            }            
            return b;
        }
        /// <summary>
        /// The worker is started before the monitor, and StopThreads stops them in the opposite
        /// order.
        /// </summary>
        public void StartThreads() {
            StartWorkThread();
            StartMonitorThread();
        }
        public void StopThreads() {            
            StopMonitorThread();
            StopWorkThread();
        }
        private void StopMonitorThread() {
            if (monitor != null) {
                monitor.StopMonitor();
            }
        }
        private void StopWorkThread() {
            if (worker != null) {
                worker.StopWork();
            }
        }
        /// <summary>
        /// The current connector is disconnected first; if that fails, nothing changes and false is
        /// returned. The field takes the new connector only when its Connect succeeds.
        /// UpdateInstrument must be called afterwards to move its instrument into the control.
        /// </summary>
        public bool Connect(CConnector c) {
            if (_connector != null) {
                if (!_connector.Disconnect()) {
                    return false;
                }
            }
            bool b = c.Connect();
            if (b) {
                _connector = c;
            }
            return b;
        }
        public bool Disconnect() { 
            // Having no connector counts as already disconnected.
            if (_connector == null) {
                return true;
            }
            bool b = _connector.Disconnect();
            // The field is cleared only on success, so a failed disconnect keeps the connector for
            // a retry.
            if (b) {
                _connector = null;
            }
            return b;
        }        
        protected virtual void OnClickStart(object sender, EventArgs e) {
            // Needs the worker created by StartWorkThread; the task is queued, not run on the UI
            // thread.
            worker.AddTask(new CUGAStartTask(_instrument));
        }
        public void StartMonitorThread() {
            // The monitor is created once and reused; each start hands it the current instrument,
            // which may be null.
            if (monitor == null) {
                monitor = new CUGAMonitor(this);
            }
            monitor.Instrument = _instrument;
            monitor.StartMonitor();
        }
        public void StartWorkThread() {
            // Like the monitor, the worker is created lazily and gets the current instrument on
            // every start.
            if (worker == null) {
                worker = new CUGAWorker(this);
            }
            
            worker.Instrument = _instrument;
            worker.StartWork();
        }

        protected void OnFormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
            StopThreads();            
        }
        
        public virtual void UpdateFields(object o, EventArgs e){
            
        }
        
        public virtual void UpdateOptions(object o, EventArgs e){
        }
        
        public virtual void UpdateButtonStatus() {
        }

        /// <summary>
        /// Copies settings, the connector and the RGA service reference; the instrument, graphs,
        /// worker and monitor are not copied, so UpdateInstrument and StartThreads are needed on
        /// the copy.
        /// </summary>
        public virtual void CopyBaseFrom(CUGABaseControl copyControl) {
            this.ControlName = copyControl.ControlName;
            this.Connector = copyControl.Connector;
            this.ipcChannelName = copyControl.ipcChannelName;
            this.bViewTime = copyControl.bViewTime;
            this.bViewElapsedTime = copyControl.bViewElapsedTime;
            this.bMessageLogging = copyControl.bMessageLogging;
            this.bDataLogging = copyControl.bDataLogging;
            this.LoggingInterval = copyControl.LoggingInterval;
            this.currentMode = copyControl.currentMode;
            this.PressureUnits = copyControl.PressureUnits;
            this.rgaservice = copyControl.rgaservice;
        }

        /// <summary>
        /// Returns the instrument of the first connector in the pool that is both available and
        /// connected, or null if there is none.
        /// </summary>
        protected CBaseUGAInstrument GetActiveInstrument() {
            CInstrumentPool pool = CInstrumentPool.Instance;
            if (pool == null) {
                return null;
            }

            if (pool.GetEnumerator() == null) {
                return null;
            }

            CBaseUGAInstrument instrument = null;

            foreach (CConnector connector in pool) {                
                if (connector.bAvailable && connector.bConnected) {
                    // Only the first qualifying connector is checked: if its instrument is not
                    // Cencorr or UGA, the loop stops and null is returned rather than looking
                    // further.
                    if (connector.instrument.eInstrumentType != InstrumentType.Cencorr && connector.instrument.eInstrumentType != InstrumentType.UGA) {
                        break;
                    }
                    instrument = (CBaseUGAInstrument) connector.instrument;
                    break;
                }
            }
            return instrument;
        }

        public virtual void AddRangeToOperationView(TreeNode[] nodes) {
        }        
        
        protected virtual void InitManualDock(){
        }

        protected virtual void UpdateReadingDock(){
        }

        public virtual void CloseGraph(object o, System.EventArgs e){
        }

        protected virtual bool InitControl(){
            return false;
        }
        
        /// <summary>
        /// The remote slot index comes from the fourth character of ControlName taken as one digit
        /// minus one; a name whose fourth character is 2 fills slot 1. A name shorter than four
        /// characters or a non-digit there throws.
        /// </summary>
        public virtual void UpdateInstrument() {
            string strIndex;
            int nIndex;
            // Without a connector the slot and the instrument are both cleared, and the worker and
            // monitor keep whatever instrument they had.
            if (_connector == null) {
                strIndex = this.ControlName.Substring(3,1);
                nIndex = Convert.ToInt16(strIndex);
                RemoteUGAObj.SetInstrument(nIndex-1,null);
                this._instrument = null;
                return;
            }

            this._instrument = (CBaseUGAInstrument) _connector.instrument;

            if (worker != null) {
                if (worker.Instrument != this._instrument) {
                    if (worker.Instrument != null) {
                        // The worker's previous instrument gets a safe shutdown before the worker
                        // is pointed at the new one; the monitor is switched with no such step.
                        worker.SafeShutDown(worker.Instrument);
                    }
                    worker.Instrument = _instrument;
                }
            }

            if (monitor != null) {
                if (monitor.Instrument != this._instrument) {
                    monitor.Instrument = _instrument;
                }
            }

            strIndex = this.ControlName.Substring(3,1);
            nIndex = Convert.ToInt16(strIndex);
            RemoteUGAObj.SetInstrument(nIndex-1,_instrument);           
            UpdateButtonStatus();            
        }

        protected virtual void SetColorScheme(ColorScheme scheme) {
            colorScheme = scheme;
        }

        protected virtual CUGAGraph CreatePressureGraph() {
            return null;
        }

        protected virtual CUGAGraph CreateTemperatureGraph() {
            return null;
        }

        /// <summary>
        /// A docked view always hides the floating graph window. Otherwise the window is created on
        /// first use and shown when its flag is set, or hidden when it is clear.
        /// </summary>
        protected void ShowHideGraphs() {
            // pressure graph
            if (!bDockViewPressure) {
                if (bPressureGraph) {
                    if (pressureGraph == null) {
                        // The base factory returns null, so a derived control that enables this
                        // graph must override CreatePressureGraph before Show is reached.
                        pressureGraph = CreatePressureGraph();
                    }
                    pressureGraph.Show();

                    pressureGraph.ShowGraphControl();
                } else {
                    if (pressureGraph != null) {
                        pressureGraph.Hide();
                    }
                }
            } else {
                if (pressureGraph != null) {
                    pressureGraph.Hide();
                }
            }

            // temperature graph
            if (!bDockViewTemperature) {
                if (bTemperatureGraph) {
                    if (temperatureGraph == null) {
                        // Same rule as for pressure: CreateTemperatureGraph must be overridden for
                        // an enabled temperature graph.
                        temperatureGraph = CreateTemperatureGraph();
                    }
                    temperatureGraph.Show();

                    temperatureGraph.ShowGraphControl();
                } else {
                    if (temperatureGraph != null) {
                        temperatureGraph.Hide();
                    }
                }
            } else {
                if (temperatureGraph != null) {
                    temperatureGraph.Hide();
                }
            }
        }

        protected void ControlRGADocking() {
            CRGADockController RGAController = CRGADockController.Instance;
            CGlobalSettings settings = CGlobalSettings.Instance;
            // Uses the global setting, not this control's bEnableRGADocking field.
            RGAController.EnableDocking(settings.bEnableRGADocking);            
        }
        public virtual void UpdateErrorStatus() {
        }

        public virtual void UpdateComponentStatus() {
        }

        /// <summary>
        /// Returns false if any step throws, for example when the service type cannot be
        /// registered, and true otherwise.
        /// </summary>
        protected bool InitializePipe() {
            try {
                IChannel[] c = ChannelServices.RegisteredChannels;

                bool bFound = false;
                for (int i = 0; i < c.Length; i++) {
                    // An IpcChannel built from a port name alone is named "ipc", so this finds a
                    // channel that is already registered and avoids registering a second one with
                    // the same name.
                    if (c[i].ChannelName == "ipc") {
                        bFound = true;
                        break;
                    }
                }
                // create the server channel
                if (ipcChannel == null && !bFound) {
                    // The channel name field is overwritten only when this control creates the
                    // channel; otherwise it keeps its earlier value.
                    _ipcChannelName = "IPC_UGA0";
                    ipcChannel = new IpcChannel(_ipcChannelName);
                    ChannelServices.RegisterChannel(ipcChannel, false);
                }

                // Register well known type
                RemotingConfiguration.RegisterWellKnownServiceType(
                        typeof(RemoteUGAObj),
                        "RemoteUGAObj",
                        WellKnownObjectMode.Singleton);

            } catch (Exception) {
                return false;
            }
            return true;
        }
                
        /// <summary>
        /// Returns false only when no process named rga3_0 is running. With one running it returns
        /// true even when DetectRGA fails, and docking is enabled only when detection succeeds.
        /// </summary>
        protected bool CommunicateWithRGA()
        {
            Process[] procs = Process.GetProcessesByName("rga3_0");
            if (procs.Length < 1)
            {
                return false;
            }

            CRGADockController RGAController = CRGADockController.Instance;
            
            if (RGAController.DetectRGA())
            {
                RGAController.EnableDocking(true);
            }
            return true;
        }

        /// <summary>
        /// The buffer must hold at least 4 bytes. A read that gets fewer than 4 bytes, as at the end
        /// of the stream, returns false. The value is little-endian on usual Windows hardware.
        /// </summary>
        protected bool ReadInteger(BinaryReader br, byte[] buf, out int nVal)
        {
            int nRead = br.Read(buf, 0, 4);
            nVal = BitConverter.ToInt32(buf, 0);
            return nRead == 4;
        }

        /// <summary>
        /// The value is taken as Torr and converted to the requested unit. The label is padded to
        /// 15 characters including the colon: "Gauge" becomes "Gauge:" plus 9 spaces, and a label
        /// of 14 or more characters gets no padding.
        /// </summary>
        protected string FormatPressureUnits(string strInfo, PRESSURE_UNITS units, double InVal)
        {
            string str = "";
            string strUnits = "";
            double gageValue = InVal;
            int nloc = strInfo.Length;
            int nMax = 15;

            str = strInfo + ":";
            // The loop adds nMax - nloc - 1 spaces, so nloc + 1 + spaces totals 15 whenever nloc
            // is below 14.
            for (int i = nloc + 1; i < nMax; i++)
            {
                str += " ";
            }

            // 1 Torr is about 133.33 Pa, 0.13333 kPa and 1.3333 mbar, and 760 Torr is 1 atm. A
            // unit not listed here leaves the Torr value with an empty unit text.
            switch (units)
            {
                case PRESSURE_UNITS.TORR:
                    strUnits = "Torr";
                    break;
                case PRESSURE_UNITS.PA:
                    gageValue = gageValue * 133.33;
                    strUnits = "Pa";
                    break;
                case PRESSURE_UNITS.KPA:
                    gageValue = gageValue * 0.13333;
                    strUnits = "kPa";
                    break;
                case PRESSURE_UNITS.MBAR:
                    gageValue = gageValue * 1.3333;
                    strUnits = "mbar";
                    break;
                case PRESSURE_UNITS.ATM:
                    gageValue = gageValue / 760d;
                    strUnits = "atm";
                    break;
            }
            // G3 keeps three significant digits: 2.5 Torr in Pa is 333.325 and prints as "333"; in
            // mbar it is 3.33325 and prints as "3.33".
            str += gageValue.ToString("G3") + " " + strUnits;
            return str;
        }
        #endregion
    }    
}
