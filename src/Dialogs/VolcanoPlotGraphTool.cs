/*
 * Shows the WPF VolcanoPlot control in a Windows Forms window, through an ElementHost that fills
 * the client area, with a fresh VolcanoPlotViewModel as its data context.
 */
using ExcelAddIn1.Control;
using ExcelAddIn1.ViewModel;
using System.Windows.Forms;

namespace ExcelAddIn1.Dialogs
{
    /// <summary>
    /// Window of the volcano plot of the current report.
    /// </summary>
    public class VolcanoPlotGraphTool : Form
    {
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private VolcanoPlot volcanoPlot1;

        public VolcanoPlotGraphTool()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.volcanoPlot1 = new VolcanoPlot();
            this.volcanoPlot1.DataContext = new VolcanoPlotViewModel();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(987, 561);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.volcanoPlot1;
            // 
            // VolcanoPlotGraphTool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(987, 561);
            this.Controls.Add(this.elementHost1);
            this.Name = "VolcanoPlotGraphTool";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Volcano Plot";
            this.ResumeLayout(false);
        }
    }
}
