/*
 * Tests the CylaLin graph control through a subclass that reaches its inner ZedGraph control and
 * its format handlers. Each test shows the control in a form with two curves. The tests check
 * buffered samples, refresh, visibility, clearing and clones; the context menu items for log
 * scale, auto refresh and symbols; and the elapsed-time text of points and axis labels. The
 * expected values show that X is elapsed seconds divided by 86400, so it is in days.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZedGraph;
using Xunit;

namespace UGALib.Tests
{
    public class CylaLinTests
    {
        private class CProbeLin : CylaLin.CylaLin
        {
            /// <summary>
            /// Takes the first child control to be the ZedGraphControl, and every probe member
            /// depends on that.
            /// </summary>
            public ZedGraphControl Graph { get { return (ZedGraphControl)Controls[0]; } }

            public string PointText(CurveItem curve, int iPt)
            {
                return MyPointFormatHandler(Graph, Graph.GraphPane, curve, iPt);
            }

            public string AxisText(double val)
            {
                return XScaleFormatEvent(Graph.GraphPane, Graph.GraphPane.XAxis, val, 0);
            }

            public ToolStripMenuItem OpenMenuItem(string strName)
            {
                ContextMenuStrip menu = Graph.ContextMenuStrip;
                // Each call opens the menu anew, reads its named item and closes the menu, so
                // every check sees the item as of a fresh opening.
                menu.Show(Graph, new Point(20, 20));
                ToolStripMenuItem item = (ToolStripMenuItem)menu.Items[strName];
                menu.Close();
                return item;
            }
        }

        private static CProbeLin ShowInForm(Form form)
        {
            CProbeLin lin = new CProbeLin();
            lin.Title = "Pressure";
            // OnGraphLoad is hooked before Show so that it runs as the control loads, and the
            // curves are added only after Show.
            lin.Load += new EventHandler(lin.OnGraphLoad);
            form.Controls.Add(lin);
            form.Show();
            lin.AddCurve("P1", Color.Red, true);
            lin.AddCurve("P2", Color.Blue, false);
            return lin;
        }

        [Fact]
        public void RefreshPlotsBufferedSamplesAndClearEmptiesCurves()
        {
            using (Form form = new Form())
            {
                CProbeLin lin = ShowInForm(form);
                CurveList curves = lin.Graph.GraphPane.CurveList;
                Assert.Equal("Pressure", lin.Graph.GraphPane.Title.Text);
                // A refresh with no samples leaves the graph Empty.
                lin.RefreshGraph(null, EventArgs.Empty);
                Assert.True(lin.Empty);

                lin.AddTime(5);
                lin.AddToCurve(0, 1.5);
                lin.AddToCurve(1, 2.5);
                lin.AddTime(30);
                lin.AddToCurve(0, 3);
                lin.AddToCurve(1, 4);
                // Both curves get samples at 5 s and 30 s. Refreshing twice still leaves two
                // points per curve, so each buffered sample is plotted once.
                lin.RefreshGraph(null, EventArgs.Empty);
                lin.RefreshGraph(null, EventArgs.Empty);

                Assert.False(lin.Empty);
                Assert.Equal(2, curves[0].Points.Count);
                Assert.Equal(3, curves[0].Points[1].Y);
                Assert.Equal(4, curves[1].Points[1].Y);
                // The 5 s sample gives X = 5 / 86400 days. After the 30 s sample the X axis ends
                // at 40 s, which is 40 / 86400.
                Assert.Equal(5.0 / 86400, curves[0].Points[0].X, 9);
                Assert.Equal(40.0 / 86400, lin.Graph.GraphPane.XAxis.Scale.Max, 9);

                lin.SetCurveVisibility(1, true);
                Assert.True(curves[1].IsVisible);

                lin.Clear();
                Assert.True(lin.Empty);
                Assert.Equal(0, curves[0].Points.Count);
                Assert.Equal(0, curves[1].Points.Count);

                // The clone's sample lands in the original's second curve, so the clone plots into
                // the same curves.
                CylaLin.CylaLin clone = (CylaLin.CylaLin)lin.Clone();
                clone.AddTime(7);
                clone.AddToCurve(0, 5);
                clone.AddToCurve(1, 6);
                clone.RefreshGraph(null, EventArgs.Empty);
                Assert.Equal(6, curves[1].Points[0].Y);
            }
        }

        [Fact]
        public void ContextMenuTogglesLogScaleAutoRefreshAndSymbols()
        {
            using (Form form = new Form())
            {
                CProbeLin lin = ShowInForm(form);
                GraphPane pane = lin.Graph.GraphPane;

                // Each click toggles the Y axis, from linear to log and back.
                lin.OpenMenuItem("logscale_name").PerformClick();
                Assert.Equal(AxisType.Log, pane.YAxis.Type);
                Assert.True(lin.OpenMenuItem("logscale_name").Checked);
                lin.OpenMenuItem("logscale_name").PerformClick();
                Assert.Equal(AxisType.Linear, pane.YAxis.Type);

                // Auto refresh starts checked, and a click clears it.
                Assert.True(lin.OpenMenuItem("auto_refresh").Checked);
                lin.OpenMenuItem("auto_refresh").PerformClick();
                Assert.False(lin.OpenMenuItem("auto_refresh").Checked);

                // One click turns on symbols for both curves, with circles on the first.
                lin.OpenMenuItem("showsymbols").PerformClick();
                Assert.True(((LineItem)pane.CurveList[1]).Symbol.IsVisible);
                Assert.Equal(SymbolType.Circle, ((LineItem)pane.CurveList[0]).Symbol.Type);
            }
        }

        [Fact]
        public void FormatHandlersGiveElapsedTime()
        {
            using (Form form = new Form())
            {
                CProbeLin lin = ShowInForm(form);
                lin.AddTime(65);
                lin.AddToCurve(0, 0.5);
                lin.AddToCurve(1, 1);
                // 26.5 h is 95400 s, which the point text gives as 26 hour:30min:0sec, while 65 s
                // gives 1min:5sec. Each text ends with the curve value after a comma.
                lin.AddTime(26.5 * 3600);
                lin.AddToCurve(0, 2);
                lin.AddToCurve(1, 3);
                lin.RefreshGraph(null, EventArgs.Empty);
                CurveItem curve = lin.Graph.GraphPane.CurveList[0];

                Assert.Equal("( 1min:5sec),0.5", lin.PointText(curve, 0));
                Assert.Equal("(26 hour:30min:0sec),2", lin.PointText(curve, 1));
                // With the mm:ss format, 65 s (65 / 86400 days) is labelled 01:05, and the axis
                // title names the format.
                lin.Graph.GraphPane.XAxis.Scale.Format = "mm:ss";
                Assert.Equal("01:05", lin.AxisText(65.0 / 86400));
                Assert.Equal("Time (mm:ss)", lin.Graph.GraphPane.XAxis.Title.Text);
            }
        }
    }
}
