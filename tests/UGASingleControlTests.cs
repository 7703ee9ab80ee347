/*
 * Drives a CUGABaseControl subclass hosted on a shown Form against a CUGADummyInstrument whose
 * CConnector opens m_line.PortName. It checks how the control hands its instrument to the worker,
 * the monitor and static RemoteUGAObj slot 0, and how tasks, the wizard, graphs, the pipe, RGA
 * docking and formatting behave. Start connects, then UpdateInstrument hands the instrument on,
 * then StartThreads runs the worker and monitor. WaitFor polls because the worker and monitor act
 * on their own threads. AnswerModal queues a timer that answers a dialog while the call under test
 * sits in its modal loop. Dispose shuts the control down before disconnecting, then clears slot 0
 * and disposes the form and the line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using InstrumentLib;
using IPCUGAChannelRemoting;
using UGARemote;
using UGASingleControl;
using UGAUtilLib;
using UtilLib;
using ZedGraph;
using Xunit;

namespace UGALib.Tests
{
    public class UGASingleControlTests : IDisposable
    {
        /// <summary>
        /// The control as a program derives it: graph windows, and its protected calls reached.
        /// </summary>
        private class CTestControl : CUGABaseControl
        {
            /// <summary>
            /// Counts UpdateFields calls, which the monitor makes only while it is unlocked.
            /// Interlocked is used because the tests read this count from another thread.
            /// </summary>
            public int nUpdates;
            public int nCloseGraphs;

            protected override CUGAGraph CreatePressureGraph() { return new CUGAGraph(this, new CylaLin.CylaLin()); }
            protected override CUGAGraph CreateTemperatureGraph() { return new CUGAGraph(this, new CylaLin.CylaLin()); }
            /// <summary>
            /// Only counts the call, so the graph test can see that closing a graph window was
            /// routed here.
            /// </summary>
            public override void CloseGraph(object o, EventArgs e) { nCloseGraphs++; }
            public override void UpdateFields(object o, EventArgs e) { Interlocked.Increment(ref nUpdates); }

            public CUGAMonitor Monitor { get { return monitor; } }
            public void ClickStart() { OnClickStart(this, EventArgs.Empty); }
            public void ShowHide() { ShowHideGraphs(); }
            public bool InitPipe() { return InitializePipe(); }
            public CBaseUGAInstrument Active() { return GetActiveInstrument(); }
            public void DockRGA() { ControlRGADocking(); }
            public bool RGA() { return CommunicateWithRGA(); }
            public string Format(PRESSURE_UNITS units, double val) { return FormatPressureUnits("Base", units, val); }

            /// <summary>
            /// The 4-byte array is the scratch buffer ReadInteger reads into before it builds the
            /// int.
            /// </summary>
            public int ReadInt(byte[] data)
            {
                int nVal;
                ReadInteger(new BinaryReader(new MemoryStream(data)), new byte[4], out nVal);
                return nVal;
            }
        }

        private class CLostLineInstrument : CUGADummyInstrument
        {
            public CLostLineInstrument(CConnector connector) : base(connector) { }
            /// <summary>
            /// Throws on the gateway query so the wizard's failure path can be tested.
            /// </summary>
            public override bool QueryGateway(out string str) { throw new IOException("line lost"); }
        }

        private class CRecordTask : CTask
        {
            private List<int> m_list;
            private int m_nId;
            /// <summary>
            /// Starts signalled so tasks run straight through. Resetting it holds the worker thread
            /// inside Execute.
            /// </summary>
            public ManualResetEvent Gate = new ManualResetEvent(true);

            public CRecordTask(List<int> list, int nId) { m_list = list; m_nId = nId; }

            public override bool Execute()
            {
                Gate.WaitOne();
                // The list is locked because the worker adds to it while the test thread reads it.
                lock (m_list) { m_list.Add(m_nId); }
                return true;
            }
        }

        private CPtyPair m_line = new CPtyPair();
        private CConnector m_connector;
        private CUGADummyInstrument m_dummy;
        private CTestControl m_control = new CTestControl();
        private Form m_form = new Form();

        public UGASingleControlTests()
        {
            m_connector = new CConnector(m_line.PortName);
            m_dummy = new CUGADummyInstrument(m_connector);
            // The CopyBaseFrom test checks that this name is copied.
            m_control.ControlName = "UGA1";
            // The control lives on a shown form, so its windows exist before any test calls it.
            m_form.Controls.Add(m_control);
            m_form.Show();
        }

        public void Dispose()
        {
            // The control shuts down before the connector closes, and slot 0 is cleared afterwards
            // because the registry is static.
            m_control.ShutDown();
            m_connector.Disconnect();
            RemoteUGAObj.SetInstrument(0, null);
            m_form.Dispose();
            m_line.Dispose();
        }

        private void Start()
        {
            Assert.True(m_control.Connect(m_connector));
            m_control.UpdateInstrument();
            // StartThreads comes last, so the worker and monitor start with the instrument already
            // handed to them.
            m_control.StartThreads();
        }

        private static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Polls every 10 ms for up to 5000 ms. The final Assert re-checks, so a condition that
            // turns true at the deadline still passes.
            while (!condition() && watch.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(10);
            }
            Assert.True(condition());
        }

        /// <summary>
        /// Answers the next modal form (a dialog or a message box) from within its modal loop.
        /// </summary>
        private static void AnswerModal(Action<Form> answer)
        {
            // A WinForms Timer ticks through the message loop, which a modal dialog keeps pumping,
            // so the answer runs inside that loop. It must be queued before the call that opens
            // the dialog, because that call blocks.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (o, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form.Modal)
                    {
                        // The timer stops before answering, so only the first modal form found is
                        // answered.
                        timer.Stop();
                        answer(form);
                        return;
                    }
                }
            };
            timer.Start();
        }

        [Fact]
        public void ConnectAndUpdateInstrumentHandTheInstrumentOn()
        {
            Start();
            // The same dummy instance reaches the control, its worker, its monitor, slot 0 and the
            // active instrument.
            Assert.Same(m_dummy, m_control.Instrument);
            Assert.Same(m_dummy, m_control.Worker.Instrument);
            Assert.Same(m_dummy, m_control.Monitor.Instrument);
            Assert.Same(m_dummy, RemoteUGAObj.GetInstrument(0));
            Assert.Same(m_dummy, m_control.Active());

            // Disconnect clears Connector and closes the dummy. UpdateInstrument, with no
            // connector left, then clears Instrument and slot 0.
            Assert.True(m_control.Disconnect());
            Assert.Null(m_control.Connector);
            Assert.False(m_dummy.Connected);
            Assert.Null(m_control.Active());
            m_control.UpdateInstrument();
            Assert.Null(m_control.Instrument);
            Assert.Null(RemoteUGAObj.GetInstrument(0));

            Start();
            // Start runs as a queued task on the worker thread, so the test polls for bStarted.
            // ShutDown then disconnects the dummy.
            m_control.ClickStart();
            WaitFor(() => m_dummy.bStarted);
            Assert.True(m_control.ShutDown());
            Assert.False(m_dummy.Connected);
        }

        [Fact]
        public void WorkerRunsStartThenTasksInQueuedOrder()
        {
            Start();
            m_control.ClickStart();
            WaitFor(() => m_dummy.bStarted);

            // A second worker on the same control shows that queued tasks run one at a time in the
            // order they were added.
            CUGAWorker worker = new CUGAWorker(m_control);
            Assert.True(worker.StartWork());
            List<int> list = new List<int>();
            for (int i = 1; i <= 3; i++)
            {
                worker.AddTask(new CRecordTask(list, i));
            }
            WaitFor(() => worker.GetCount() == 0);
            Assert.Equal(new[] { 1, 2, 3 }, list);
            // StartWork on a worker that is already running still returns true and keeps taking
            // tasks.
            Assert.True(worker.StartWork());
            worker.AddTask(new CRecordTask(list, 4));
            WaitFor(() => list.Count == 4);
            Assert.True(worker.StopWork());
        }

        [Fact]
        public void EachTaskCallsItsOwnInstrumentCall()
        {
            // Only the connector is connected, so the tasks run on the test thread without the
            // worker.
            Assert.True(m_connector.Connect());
            Func<CBaseUGAInstrument, CUGATask>[] makers =
            {
                i => new CUGAStartTask(i), i => new CUGASleepTask(i), i => new CUGABakeOnTask(i),
                i => new CUGASetHeaterStateTask(i, ComponentState.On), i => new CUGASetSampleValveTask(i, ComponentState.On),
                i => new CUGAStopTask(i), i => new CUGAWakeTask(i), i => new CUGABakeOffTask(i),
            };
            Func<string> state = () => m_dummy.bStarted + " " + m_dummy.bSleeping + " " + m_dummy.bBaking + " " + m_dummy.eHeaterState + " " + m_dummy.eSVState;
            string[] expected =
            {
                "True False False Off Off", "True True False Off Off", "True True True Off Off", "True True True On Off",
                "True True True On On", "False True True On On", "False False True On On", "False False False On On",
            };
            // A task built with a null instrument fails. With the dummy, each task changes one
            // flag, and the flags build up in order. For example, after Start, Sleep and BakeOn
            // the state is "True True True Off Off", and Stop later clears only bStarted.
            for (int k = 0; k < makers.Length; k++)
            {
                Assert.False(makers[k](null).Execute());
                Assert.True(makers[k](m_dummy).Execute());
                Assert.Equal(expected[k], state());
            }
        }

        [Fact]
        public void SafeShutDownDrainsQueuedTasksRefused()
        {
            Start();
            CRecordTask gate = new CRecordTask(new List<int>(), 0);
            // Resetting the gate holds the worker inside this task, so the start task stays queued
            // behind it.
            gate.Gate.Reset();
            m_control.Worker.AddTask(gate);
            m_control.Worker.AddTask(new CUGAStartTask(m_dummy));
            Assert.True(m_control.Worker.SafeShutDown(m_dummy));
            WaitFor(() => m_control.bSafeShutDown);
            // Once released, the worker drains the queue without running the queued start.
            // bSafeShutDown clears, and the dummy never starts.
            gate.Gate.Set();
            WaitFor(() => !m_control.bSafeShutDown);
            Assert.Equal(0, m_control.Worker.GetCount());
            Assert.False(m_dummy.bStarted);

            CUGADummyInstrument other = new CUGADummyInstrument(m_connector);
            // KillCurrentTask sets the safe-shutdown flag on the instrument it is given, even one
            // other than the control's own.
            m_control.Worker.KillCurrentTask(other);
            Assert.True(other.bSafeShutDown);
        }

        [Fact]
        public void WizardSetsTheInstrumentOnOKOnly()
        {
            Start();
            // The dialog must show the instrument's current address, which the answer captures in
            // strShownIP.
            m_dummy.SetIP("192.0.2.5");
            string strShownIP = null;
            // Fields are found by control name. The new values reach the instrument only because
            // the answer presses the accept button.
            AnswerModal(form =>
            {
                strShownIP = form.Controls["IP address"].Text;
                form.Controls["IP address"].Text = "192.0.2.7";
                form.Controls["Subnet mask"].Text = "255.255.255.0";
                ((WizardDialog)form).Gateway.Text = "192.0.2.1";
                ((WizardDialog)form).LoginName.Text = "admin";
                ((WizardDialog)form).Password.Text = "pw";
                ((ComboBox)form.Controls["Pressure units"]).SelectedItem = "MBAR";
                ((Button)form.AcceptButton).PerformClick();
            });
            m_control.Wizard();

            string str;
            Assert.Equal("192.0.2.5", strShownIP);
            m_dummy.QueryIP(out str);
            Assert.Equal("192.0.2.7", str);
            m_dummy.QuerySubnetMask(out str);
            Assert.Equal("255.255.255.0", str);
            m_dummy.QueryLoginName(out str);
            Assert.Equal("admin", str);
            m_dummy.QueryPressureUnits(out str);
            Assert.Equal("MBAR", str);

            // On Cancel the gateway typed here is dropped, and the earlier value stays.
            AnswerModal(form =>
            {
                ((WizardDialog)form).Gateway.Text = "192.0.2.9";
                ((Button)form.CancelButton).PerformClick();
            });
            m_control.Wizard();
            m_dummy.QueryGateway(out str);
            Assert.Equal("192.0.2.1", str);

            Form shown = null;
            m_control.Disconnect();
            // With the control disconnected, Wizard shows some other modal form instead of the
            // WizardDialog.
            AnswerModal(form => { shown = form; form.Close(); });
            m_control.Wizard();
            Assert.NotNull(shown);
            Assert.IsNotType<WizardDialog>(shown);
        }

        [Fact]
        public void WizardUnlocksTheMonitorWhenAQueryThrows()
        {
            // It is constructed against m_connector after m_dummy and never stored. Wizard
            // throwing its IOException shows that the control then works with this instrument.
            new CLostLineInstrument(m_connector);
            Start();
            Assert.Throws<IOException>(() => m_control.Wizard());
            int nUpdates = m_control.nUpdates;
            // Updates resume after the throw, so the wizard unlocked the monitor despite the
            // exception.
            WaitFor(() => m_control.nUpdates > nUpdates);
        }

        [Fact]
        public void MonitorUpdatesFieldsOnlyWhileUnlocked()
        {
            Start();
            WaitFor(() => m_control.nUpdates > 0);
            m_control.Monitor.LockUGACommands();
            int nUpdates = m_control.nUpdates;
            // While locked, 1.5 s must pass with no field updates. After unlocking, they resume.
            Thread.Sleep(1500);
            Assert.Equal(nUpdates, m_control.nUpdates);
            m_control.Monitor.UnlockUGACommands();
            WaitFor(() => m_control.nUpdates > nUpdates);
        }

        [Fact]
        public void InitializePipeServesRemoteClients()
        {
            Start();
            Assert.True(m_control.InitPipe());
            // A fresh control fails to initialize the pipe that the started control already
            // serves.
            Assert.False(new CTestControl().InitPipe());
            // Activator.GetObject returns a remoting proxy. Its calls reach slot 0's instrument
            // and the line through the served RemoteUGAObj.
            IMultiUGARemote remote = (IMultiUGARemote)Activator.GetObject(typeof(IMultiUGARemote),
                "ipc://IPC_UGA0/RemoteUGAObj");

            Assert.True(remote.SendAsciiString(0, "FL?"));
            Assert.Equal("FL?", m_line.Far.ReadTo("\r"));
            m_line.Far.Write("2.5E-7\r");
            string str = "";
            Assert.True(remote.GetAsciiString(0, ref str, 1000));
            Assert.Equal("2.5E-7", str);
        }

        [Fact]
        public void ShowHideGraphsFollowsTheFlags()
        {
            m_control.bPressureGraph = true;
            m_control.bTemperatureGraph = true;
            m_control.ShowHide();
            Assert.True(m_control.PressureGraph.Visible);
            Assert.True(m_control.TemperatureGraph.Visible);

            // Docking the temperature view hides its window even though bTemperatureGraph is still
            // true.
            m_control.bPressureGraph = false;
            m_control.bDockViewTemperature = true;
            m_control.ShowHide();
            Assert.False(m_control.PressureGraph.Visible);
            Assert.False(m_control.TemperatureGraph.Visible);
        }

        [Fact]
        public void GraphWindowForwardsToItsCylaLinAndStaysOpenOnClose()
        {
            CylaLin.CylaLin lin = new CylaLin.CylaLin();
            CUGAGraph graph = new CUGAGraph(m_control, lin);
            graph.Title = "Pressure";
            graph.Show();
            // The CylaLin's first child is the ZedGraphControl, so the pane shows what CUGAGraph
            // forwarded.
            GraphPane pane = ((ZedGraphControl)lin.Controls[0]).GraphPane;
            Assert.Equal("Pressure", pane.Title.Text);

            graph.AddCurve("P1", Color.Red, false);
            // AddTime sets the x value, and AddToCurve(0, 1.5) adds the y of curve 0 at that time.
            graph.AddTime(5);
            graph.AddToCurve(0, 1.5);
            graph.RefreshGraph(null, EventArgs.Empty);
            Assert.Equal(1.5, pane.CurveList[0].Points[0].Y);
            Assert.False(graph.Empty);
            graph.SetCurveVisibility(0, true);
            Assert.True(pane.CurveList[0].IsVisible);
            graph.Clear();
            Assert.Equal(0, pane.CurveList[0].Points.Count);

            graph.ShowGraphControl();
            // Close is routed to the control's CloseGraph, which counts it, and the window stays
            // visible.
            graph.Close();
            Assert.Equal(1, m_control.nCloseGraphs);
            Assert.True(graph.Visible);
            graph.Dispose();
        }

        [Fact]
        public void RGADockingFollowsSettingsAndTheRGAProcess()
        {
            // Docking follows the global setting each time DockRGA is called.
            CGlobalSettings.Instance.bEnableRGADocking = true;
            m_control.DockRGA();
            Assert.True(CRGADockController.Instance.bDocked);
            CGlobalSettings.Instance.bEnableRGADocking = false;
            m_control.DockRGA();
            Assert.False(CRGADockController.Instance.bDocked);

            // RGA() is false until a process started from a file named rga3_0 runs, and then it
            // docks.
            Assert.False(m_control.RGA());
            string strRGA = Path.Combine(Path.GetTempPath(), "rga3_0");
            File.Copy("/bin/sleep", strRGA, true);
            Process rga = Process.Start(strRGA, "30");
            try
            {
                Assert.True(m_control.RGA());
                Assert.True(CRGADockController.Instance.bDocked);
            }
            finally
            {
                // The process is killed in finally, so a failed assert does not leave it running.
                rga.Kill();
            }
        }

        [Fact]
        public void PressureFormatsAndReadInteger()
        {
            // The invariant culture makes '.' the decimal separator in the expected strings.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            string strLabel = "Base:" + new string(' ', 10);
            // Values keep three significant digits. For example, 2 Torr × 133.322 ≈ 266.6 Pa gives
            // "267 Pa", and 2 / 760 ≈ 0.002632 gives "0.00263 atm".
            Assert.Equal(strLabel + "2 Torr", m_control.Format(PRESSURE_UNITS.TORR, 2));
            Assert.Equal(strLabel + "267 Pa", m_control.Format(PRESSURE_UNITS.PA, 2));
            Assert.Equal(strLabel + "0.267 kPa", m_control.Format(PRESSURE_UNITS.KPA, 2));
            Assert.Equal(strLabel + "2.67 mbar", m_control.Format(PRESSURE_UNITS.MBAR, 2));
            Assert.Equal(strLabel + "0.00263 atm", m_control.Format(PRESSURE_UNITS.ATM, 2));
            // Bytes 78 56 34 12 read back as 0x12345678, so ReadInteger is little-endian.
            Assert.Equal(0x12345678, m_control.ReadInt(new byte[] { 0x78, 0x56, 0x34, 0x12 }));
        }

        [Fact]
        public void RGAServiceStartsRestartsAndStops()
        {
            CRGAService service = new CRGAService(m_control);
            // Starting or stopping twice still returns true each time.
            Assert.True(service.StartService());
            Assert.True(service.StartService());
            Assert.True(service.StopService());
            Assert.True(service.StopService());
        }

        [Fact]
        public void CopyBaseFromTakesTheSettings()
        {
            m_control.Connector = m_connector;
            m_control.PressureUnits = PRESSURE_UNITS.PA;
            m_control.LoggingInterval = 9;
            CTestControl copy = new CTestControl();
            copy.CopyBaseFrom(m_control);
            Assert.Equal("UGA1", copy.ControlName);
            // The connector is shared by reference, not copied.
            Assert.Same(m_connector, copy.Connector);
            Assert.Equal(PRESSURE_UNITS.PA, copy.PressureUnits);
            Assert.Equal(9, copy.LoggingInterval);
        }
    }
}
