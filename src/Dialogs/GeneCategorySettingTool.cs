using ExcelAddIn1.Control;
using System;
using System.Windows.Forms;

namespace ExcelAddIn1.Dialogs
{
    public partial class GeneCategorySettingTool : Form
    {
        /// <summary>
        /// Write-only. The value is forwarded to the hosted settings control, which exists once the
        /// constructor has run.
        /// </summary>
        public BaseReport_meta Report
        {
            set
            {
                this.geneFilterSettings.Report = value;
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="GeneCategorySettingTool"/> class.
        /// </summary>
        public GeneCategorySettingTool()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Called when [loaded].
        /// </summary>
        /// <param name="sender">The <see cref="object"/> instance containing the event data.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnLoaded(object sender,EventArgs e)
        {
            // The handlers are attached on Load rather than in the constructor, so events raised
            // before the form is shown are not handled here.
            ExDEGAEventManager.UpdateGeneGroupEvent += this.OnUpdateGeneGroup;
            this.geneFilterSettings.AddClickEvent += this.OnAddClick;
            // The list is filled here for the first time. Later gene-group updates refill it
            // through OnUpdateGeneGroup.
            this.geneFilterSettings.UpdateGeneGroupList();
        }

        /// <summary>
        /// Called when [update gene group].
        /// </summary>
        private void OnUpdateGeneGroup()
        {
            this.geneFilterSettings.UpdateGeneGroupList();
            // A gene-group change made elsewhere marks these settings as needing to be saved.
            this.geneFilterSettings.IsSaveRequire = true;
        }
        /// <summary>
        /// Called when [add click].
        /// </summary>
        private void OnAddClick()
        {
        }

        /// <summary>
        /// Called when [form closing].
        /// </summary>
        /// <param name="sender">The <see cref="object"/> instance containing the event data.</param>
        /// <param name="e">The <see cref="FormClosingEventArgs"/> instance containing the event data.</param>
        private void OnFormClosing(object sender,FormClosingEventArgs e)
        {
            this.geneFilterSettings.Closed();
        }
    }
}
