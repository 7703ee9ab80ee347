/*
 * A WinForms user control that plots time-stamped samples for several curves on a ZedGraph chart.
 * Callers register curves with AddCurve, then queue one value per curve with AddToCurve and one
 * time stamp per row with AddTime. RefreshGraph moves the queued rows into each curve's rolling
 * point list, widens the x axis and empties the queues. Index i of dataBuffer always pairs with
 * index i of the pane's CurveList. The chart's context menu toggles a log y axis, automatic axis
 * scrolling and point symbols.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using ZedGraph;
using System.Drawing;

namespace CylaLin
{
    public partial class CylaLin : UserControl, ICloneable
    {
        /// <summary>
        /// Capacity of each curve's rolling point list; once it is full, new points replace the
        /// oldest.
        /// </summary>
        private const int MaxBufSize = 10000;
        /// <summary>
        /// When true, RefreshGraph moves the x axis minimum to the oldest point and grows the
        /// maximum.
        /// </summary>
        private bool bAutoRefresh = true;
        /// <summary>
        /// Mirrors whether the y axis is currently logarithmic; ChangeLogScale flips it.
        /// </summary>
        private bool bLog;

        /// <summary>
        /// Pending values, one list per curve, filled by AddToCurve and emptied by RefreshGraph.
        /// </summary>
        private List<List<double>> dataBuffer=new List<List<double>>();
        /// <summary>
        /// Pending time stamps shared by all curves; entry j belongs to value j of every curve.
        /// </summary>
        private List<XDate> timeBuffer=new List<XDate>();
        private int nData;
        private int nCurves;
        bool bShowSymbols;

        /// <summary>
        /// nData is reset only by Clear and grows as RefreshGraph moves pending rows into the
        /// curves.
        /// </summary>
        public bool Empty { get { return (nData == 0); } }

        private string _GraphName;
        private string _title;
        private string _yaxistitle;

        public object Clone()
        {
            // MemberwiseClone copies references, so the clone shares the same graph control and
            // curves. Only the pending buffers are new and empty, one for each curve.
            CylaLin o = (CylaLin)MemberwiseClone();
            o.dataBuffer=new List<List<double>>();
            o.timeBuffer=new List<XDate>();
            for (int i = 0; i < dataBuffer.Count; i++)
            {
                o.dataBuffer.Add(new List<double>());
            }
            return o;
        }

        public string YAxisTitle
        {
            get { return _yaxistitle; }
            set { _yaxistitle = value; }
        }

        public string Title
        {
            get { return _title; }
            set { _title=value; }
        }

        public string GraphName
        {
            get { return _GraphName; }
            set { _GraphName = value; }
        }

        public CylaLin()
        {
            InitializeComponent();
        }

        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// Attached to the graph's Load event. Title and YAxisTitle are read here only, so they
        /// must be set before the graph loads.
        /// </summary>
        public void OnGraphLoad(Object sender, EventArgs e)
        {
            GraphPane pane = graph.GraphPane;

            graph.IsShowHScrollBar = true;
            graph.IsShowVScrollBar = true;
            graph.IsAutoScrollRange = true;

            graph.ContextMenuBuilder +=
                        new ZedGraphControl.ContextMenuBuilderEventHandler(MyContextMenuBuilder);
            graph.GraphPane.XAxis.ScaleFormatEvent += new Axis.ScaleFormatHandler(XScaleFormatEvent);
            // customize what appears when you mouseover the graph
            graph.PointValueEvent += new
                    ZedGraphControl.PointValueHandler(MyPointFormatHandler);

            // Set the titles and axis labels
            pane.Title.Text = Title;
            pane.XAxis.Title.Text = "Time";
            pane.YAxis.Title.Text = YAxisTitle;

            // Fill the axis background with a gradient
            pane.Chart.Fill = new Fill(Color.White,
                        Color.LightGray, 40);

            // Just manually control the X axis range
            pane.XAxis.Type = AxisType.Date;
            pane.XAxis.Scale.MaxAuto = false;
            pane.XAxis.Scale.MinAuto = false;

            // XDate is a struct, so AddSeconds changes s in place: the axis starts at 0 and ends
            // 20 seconds later.
            XDate s = 0;
            pane.XAxis.Scale.Min = s;
            s.AddSeconds(20);
            pane.XAxis.Scale.Max = s;

            graph.AxisChange();
            graph.Invalidate();
        }

        public void AddCurve(string legend,Color color,bool bVisible)
        {
            GraphPane pane = graph.GraphPane;
            // The curve holds its points in this rolling list, which RefreshGraph fills through
            // IPointListEdit.
            RollingPointPairList list = new RollingPointPairList(MaxBufSize);
            // Initially, a curve is added with no data points (list is empty)
            // and there will be no symbols
            LineItem curve = pane.AddCurve(legend, list, color);
            curve.IsVisible = bVisible;
            curve.Symbol.IsVisible = false;
                        
            dataBuffer.Add(new List<double>());

            nCurves++;
        }

        /// <summary>
        /// Precondition: every curve's buffer and timeBuffer must hold at least as many entries as
        /// dataBuffer[0], because that count drives the copy for all curves.
        /// </summary>
        public void RefreshGraph(Object o,EventArgs e)
        {
            bool bNeedRefresh = false;

            // With no curves, the method returns before AxisChange, so nothing is redrawn.
            if (graph.GraphPane.CurveList.Count <= 0)
                return;

            XDate t=0;

            for (int i = 0; i < dataBuffer.Count; i++)
            {
                LineItem curve = graph.GraphPane.CurveList[i] as LineItem;
                if (curve != null)
                {
                    IPointListEdit iPL = curve.Points as IPointListEdit;


                    if (iPL != null)
                    {
                        for (int j = 0; j < dataBuffer[0].Count; j++)
                        {
                            XDate x=0;
                            // The numeric value of the queued stamp is added as seconds past XDate
                            // 0, so a stamp of 30 is plotted 30 seconds in.
                            x.AddSeconds((double)timeBuffer[j]);
                            iPL.Add((double)x, dataBuffer[i][j]);
                            // t ends as the time of the last copied row, used below to decide
                            // whether the axis must grow.
                            t = x;
                        }
                        if (dataBuffer[0].Count > 0)
                        {
                            bNeedRefresh = true;
                        }

                        nData += dataBuffer[0].Count;
                    }
                }
            }

            if (bNeedRefresh)
            {
                GraphPane pane = graph.GraphPane;
                Scale xScale = pane.XAxis.Scale;

                CurveItem curve = graph.GraphPane.CurveList[0] as LineItem;
                IPointListEdit list = curve.Points as IPointListEdit;

               
                if (bAutoRefresh)
                {
                    // The minimum follows curve 0's oldest kept point, so once the rolling list is
                    // full the view scrolls forward.
                    graph.GraphPane.XAxis.Scale.Min = list[0].X;
                    // Example: Max is 20 s and the last point is at 19 s, above 18 s, so Max
                    // becomes 40 s.
                    if (t > xScale.Max * 0.9)
                    {
                        xScale.Max *= 2;
                    }
                }
            }

            // Queues are emptied only after rows were copied; otherwise they are left as they are.
            if (bNeedRefresh)
            {
                for (int i = 0; i < dataBuffer.Count; i++)
                {
                    dataBuffer[i].Clear();
                }
                timeBuffer.Clear();
            }
            
            graph.AxisChange();
            graph.Invalidate();
        }

        /// <summary>
        /// ind must be a valid curve index; the value stays pending until the next RefreshGraph.
        /// </summary>
        public void AddToCurve(int ind, double val)
        {
            dataBuffer[ind].Add(val);
        }

        public void AddTime(XDate t)
        {
            timeBuffer.Add(t);
        }

        public void SetCurveVisibility(int nCurve, bool bVisibility)
        {
            graph.GraphPane.CurveList[nCurve].IsVisible = bVisibility;
        }
        
        /// <summary>
        /// Empties the points of each curve; values still queued in the buffers are kept.
        /// </summary>
        public void Clear()
        {
            if (graph.GraphPane.CurveList.Count <= 0)
               return;

            for (int i = 0; i < dataBuffer.Count; i++)
            {
                LineItem curve = graph.GraphPane.CurveList[i] as LineItem;
                curve.Clear();
            }

            nData = 0;
        }

        /// <summary>
        /// Runs each time the menu opens, so the Checked states reflect the current flags.
        /// </summary>
        private void MyContextMenuBuilder(ZedGraphControl control, ContextMenuStrip menuStrip,
                Point mousePt, ZedGraphControl.ContextMenuObjectState objState)
        {
            ToolStripMenuItem logScaleMenuItem = new ToolStripMenuItem();
            logScaleMenuItem.Checked = bLog;
            logScaleMenuItem.Name = "logscale_name";
            logScaleMenuItem.Tag = "logscale_tag";
            logScaleMenuItem.Text = "Log  Scale";
            logScaleMenuItem.Click += new System.EventHandler(ChangeLogScale);

            menuStrip.Items.Add(logScaleMenuItem);

            ToolStripMenuItem autoRefreshMenuItem = new ToolStripMenuItem();
            autoRefreshMenuItem.Name = "auto_refresh";
            autoRefreshMenuItem.Tag = "auto_refresh_tag";
            autoRefreshMenuItem.Text = "auto refresh";
            autoRefreshMenuItem.Checked = bAutoRefresh;
            autoRefreshMenuItem.Click += new System.EventHandler(AutoRefresh);
            menuStrip.Items.Add(autoRefreshMenuItem);

            menuStrip.Items.Add(logScaleMenuItem);

            ToolStripMenuItem showSymbolsMenuItem = new ToolStripMenuItem();
            showSymbolsMenuItem.Name = "showsymbols";
            showSymbolsMenuItem.Tag = "showsymbols_tag";
            showSymbolsMenuItem.Text = "show symbols";
            showSymbolsMenuItem.Checked = bShowSymbols;
            showSymbolsMenuItem.Click += new System.EventHandler(ShowSymbols);
            menuStrip.Items.Add(showSymbolsMenuItem);
        }

        /// <summary>
        /// Flips the flag and switches the y axis type to match; Refresh redraws at once.
        /// </summary>
        protected void ChangeLogScale(Object sender, EventArgs e)
        {
            bLog = !bLog;
            if (bLog)
            {
                this.graph.GraphPane.YAxis.Type = AxisType.Log;
            }
            else
            {
                this.graph.GraphPane.YAxis.Type = AxisType.Linear;
            }
            this.graph.Refresh();
        }

        /// <summary>
        /// Only the flag changes; the next RefreshGraph reads it.
        /// </summary>
        protected void AutoRefresh(Object sender, EventArgs e)
        {
            bAutoRefresh = !bAutoRefresh;
        }

        /// <summary>
        /// nCurves counts AddCurve calls, which matches the curves in CurveList. Circle symbols are
        /// shown when on; Default is restored when off.
        /// </summary>
        protected void ShowSymbols(Object sender, EventArgs e)
        {
            bShowSymbols = !bShowSymbols;

            for (int i = 0; i < nCurves; i++)
            {
                LineItem curve = graph.GraphPane.CurveList[i] as LineItem;
                curve.Symbol.IsVisible = bShowSymbols;
                if (bShowSymbols)
                {
                    curve.Symbol.Type = SymbolType.Circle;
                }
                else
                {
                    curve.Symbol.Type = SymbolType.Default;
                }
            }
            graph.Refresh();
        }

        /// <summary>
        /// Called for each x label; it also retitles the axis with the format in use, for example
        /// "Time (g)".
        /// </summary>
        protected string XScaleFormatEvent(
                GraphPane pane, Axis axis, double val, int index)
        {
            axis.Title.Text = "Time (" + pane.XAxis.Scale.Format + ")";

            return (new XDate(val)).ToString(pane.XAxis.Scale.Format);
        }

        /// <summary>
        /// Tooltip text as elapsed time since XDate 0. Example: 75 s gives "( 1min:15sec),v"; 3725
        /// s gives "(1 hour:2min:5sec),v".
        /// </summary>
        protected string MyPointFormatHandler(ZedGraphControl control,
                                GraphPane pane, CurveItem curve, int iPt)
        {
            XDate x = curve[iPt].X;
            TimeSpan ts = x.DateTime - new XDate(0d).DateTime;
            double val = curve[iPt].Y;

            if (ts.TotalHours < 1)
            {
                return String.Format(@"( {0}min:{1}sec),{2}",
                                     ts.Minutes, ts.Seconds, val);
            }
            else
            {
                // TotalHours is cast to int, so whole days count as hours: 25 hours shows as 25
                // hour.
                return String.Format(@"({0} hour:{1}min:{2}sec),{3}",
                                     (int) ts.TotalHours, ts.Minutes, ts.Seconds, val);
            }
        }

    }
}
