namespace CylaLin
{
    partial class CylaLin
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// 
        /// Clean up any resources being used.
        /// 
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// 
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            graph = new ZedGraph.ZedGraphControl();
            SuspendLayout();
            // 
            // graph
            // 
            graph.Dock = System.Windows.Forms.DockStyle.Fill;
            graph.EditButtons = System.Windows.Forms.MouseButtons.Left;
            graph.EditModifierKeys = System.Windows.Forms.Keys.Alt;
            graph.IsAutoScrollRange = false;
            graph.IsEnableHEdit = false;
            graph.IsEnableHPan = true;
            graph.IsEnableHZoom = true;
            graph.IsEnableVEdit = false;
            graph.IsEnableVPan = true;
            graph.IsEnableVZoom = true;
            graph.IsPrintFillPage = true;
            graph.IsPrintKeepAspectRatio = true;
            graph.IsScrollY2 = false;
            graph.IsShowContextMenu = true;
            graph.IsShowCopyMessage = true;
            graph.IsShowCursorValues = false;
            graph.IsShowHScrollBar = false;
            graph.IsShowPointValues = false;
            graph.IsShowVScrollBar = false;
            graph.IsSynchronizeXAxes = false;
            graph.IsSynchronizeYAxes = false;
            graph.IsZoomOnMouseCenter = false;
            graph.LinkButtons = System.Windows.Forms.MouseButtons.Left;
            graph.LinkModifierKeys = System.Windows.Forms.Keys.Alt;
            graph.Location = new System.Drawing.Point(0, 0);
            graph.Margin = new System.Windows.Forms.Padding(4);
            graph.Name = "graph";
            graph.PanButtons = System.Windows.Forms.MouseButtons.Left;
            graph.PanButtons2 = System.Windows.Forms.MouseButtons.Middle;
            graph.PanModifierKeys = System.Windows.Forms.Keys.Shift;
            graph.PanModifierKeys2 = System.Windows.Forms.Keys.None;
            graph.PointDateFormat = "g";
            graph.PointValueFormat = "G";
            graph.ScrollMaxX = 0D;
            graph.ScrollMaxY = 0D;
            graph.ScrollMaxY2 = 0D;
            graph.ScrollMinX = 0D;
            graph.ScrollMinY = 0D;
            graph.ScrollMinY2 = 0D;
            graph.Size = new System.Drawing.Size(651, 357);
            graph.TabIndex = 0;
            graph.ZoomButtons = System.Windows.Forms.MouseButtons.Left;
            graph.ZoomButtons2 = System.Windows.Forms.MouseButtons.None;
            graph.ZoomModifierKeys = System.Windows.Forms.Keys.None;
            graph.ZoomModifierKeys2 = System.Windows.Forms.Keys.None;
            graph.ZoomStepFraction = 0.1D;
            graph.Load += new System.EventHandler(OnGraphLoad);
            // 
            // CylaLin
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(graph);
            Name = "CylaLin";
            Size = new System.Drawing.Size(651, 357);
            ResumeLayout(false);
        }

        #endregion

        private ZedGraph.ZedGraphControl graph;
    }
}
