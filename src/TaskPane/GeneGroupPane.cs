/*
 * A task-pane control that hosts a TaxonProto WPF selector in an ElementHost. It reads the
 * add-in's current report afresh on every access.
 */
using ExcelAddIn1.Control.GeneSelector;
using ExcelAddIn1.Util;
using System;
using System.Windows.Forms;

namespace ExcelAddIn1.TaskPane
{
    public partial class GeneGroupPane : UserControl
    {

        private BaseReport_meta report { get { return Globals.ExDEGAAddIn.CurrentReport; } }

        public GeneGroupPane()
        {
            this.InitializeComponent();
        }

        public void SelectGOClear()
        {

        }

        private void OnLoad(object sender,EventArgs e)
        {
        }

        private void OnSelectedGeneGroup(string groupName, bool check)
        {

        }

        private void OnRemoveSelectedGeneGroup()
        {
            // Clears the sample selection, then the report's gene groups, then redraws both
            // feature kinds; ?. skips reports that are not controllers.
            Globals.ExDEGAAddIn.GetAnalysisTool("").UnSelectSample();
            if (this.report != null)
            {
                this.report.RemoveAllSelectGeneGroup();
            }
            var ctl = this.report as IReportController;
            ctl?.Update(FeatureType.Both);
        }

    }
}
