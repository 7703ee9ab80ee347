/*
 * Hosts a CylaLin graph control supplied by the caller in a form, passing titles, curves and data
 * points straight through to it. InitGraphControl sets the graph to fill the form.
 * ShowGraphControl runs that setup again and sizes the graph. When the form has an owner, closing
 * is cancelled and passed to the owner's CloseGraph, so the form survives to be shown again.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using CylaLin;

namespace UGASingleControl
{
    public class CUGAGraph : Form
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The graph control that every property and data method below delegates to.
        /// </summary>
        CylaLin.CylaLin _gr;
        /// <summary>
        /// The owner that is told when the user closes the form; when it is null, closing is not
        /// intercepted and the form closes normally.
        /// </summary>
        CUGABaseControl _parent;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        public bool Empty { get { return _gr.Empty; } }
        public string YAxisTitle { set { _gr.YAxisTitle = value; } get { return _gr.YAxisTitle; } }
        public string Title { set { _gr.Title = value; } get { return _gr.Title; } }
        public string GraphName { set { _gr.GraphName = value; } get { return _gr.GraphName; } }

        /// <summary>
        /// Both fields must be set before InitGraphControl runs, because that method configures and
        /// adds _gr.
        /// </summary>
        public CUGAGraph(CUGABaseControl parent, CylaLin.CylaLin gr)
            : base()
        {
            _gr = gr;
            _parent = parent;

            InitializeComponent();    
            InitGraphControl();
        }

        public void AddCurve(string legend, System.Drawing.Color color, bool bVisible)
        {
            _gr.AddCurve(legend, color, bVisible);
        }
        /// <summary>
        /// Has the EventHandler signature, so it can be subscribed directly to an event such as a
        /// timer tick.
        /// </summary>
        public void RefreshGraph(object o, EventArgs e)
        {
            _gr.RefreshGraph(o, e);
        }
        public void AddToCurve(int ind, double val)
        {
            _gr.AddToCurve(ind, val);
        }
        public void AddTime(ZedGraph.XDate t)
        {
            _gr.AddTime(t);
        }

        public void SetCurveVisibility(int nCurve, bool bVisibility) 
        {
            _gr.SetCurveVisibility(nCurve, bVisibility);
        }

        public void Clear()
        {
            _gr.Clear();
        }

        /// <summary>
        /// This clears the graph's name and titles through InitGraphControl, so values set earlier
        /// through the properties are lost. The bounds use the form's outer Size, not ClientSize.
        /// </summary>
        public void ShowGraphControl()
        {
            InitializeComponent();
            InitGraphControl();
            _gr.SetBounds(0, 0, this.Size.Width, this.Size.Height);
            this.Invalidate();
        }
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (_parent == null) return;
            Object[] ps = new Object[] { this, EventArgs.Empty };
            // Invoke runs CloseGraph on the owner's thread and blocks until it returns, with this
            // form as sender; on the owner's own thread it calls it directly.
            _parent.Invoke(new EventHandler(_parent.CloseGraph), ps);
            // The close is cancelled, so the form is neither closed nor disposed; whatever happens
            // to it visibly is left to CloseGraph.
            e.Cancel = true;
        }
        private void OnFormLoad(object sender, EventArgs e)
        {
        }
        private void InitGraphControl()
        {
            this.SuspendLayout();
            _gr.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _gr.Dock = DockStyle.Fill;
            // These three nulls are applied again on every call, including each ShowGraphControl.
            _gr.GraphName = null;
            _gr.Location = new System.Drawing.Point(0, 0);
            _gr.Name = "_gr";
            _gr.Size = new System.Drawing.Size(750, 378);
            _gr.TabIndex = 0;
            _gr.Title = null;
            _gr.YAxisTitle = null;
            // Removed first, so that ShowGraphControl, which runs this again, adds no second handler.
            _gr.Load -= new System.EventHandler(_gr.OnGraphLoad);
            _gr.Load += new System.EventHandler(_gr.OnGraphLoad);

            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(750, 378);
            this.Controls.Add(_gr);
            this.Name = "CUGAGraph";
            this.Text = "CUGAGraph";
            // The same remove-then-add guard as for Load, so CloseGraph runs only once per close
            // request.
            this.FormClosing -= new FormClosingEventHandler(this.OnFormClosing);
            this.FormClosing += new FormClosingEventHandler(this.OnFormClosing);
            this.ResumeLayout(false);
        }
    }
}
