/*
 * A WinForms form that puts a WPF page-transition area beside a WPF Venn diagram editor for one
 * workbook, taken from the part of the form name before '|'. Loading disables that workbook's
 * analysis pane page, wires the editor's OnView and OnAll events, and shows a starting VennGraph
 * page. OnView swaps in a two-, three- or four-set graph page chosen by the model's sample count,
 * then hands it the model. OnAll asks the current page to filter all region genes. Closing
 * re-enables the pane and reports the tool's name to the add-in.
 */
using ExcelAddIn1.Controls;
using ExcelAddIn1.TaskPane;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ExcelAddIn1.Dialogs
{
    public class VennGraphTool : System.Windows.Forms.Form
    {
        /// <summary>
        /// Graph page now on screen. OnView replaces it, and OnAll acts on it.
        /// </summary>
        private IVennGraphController vennController;
        private string bookName;
        private System.Windows.Forms.Integration.ElementHost pageTransition;
        private System.Windows.Forms.Integration.ElementHost elementHost2;
        private ExcelAddIn1.Controls.VennDiagramTool2 vennDiagramTool2;
        private WpfPageTransitions.PageTransition pageTransition1;
        private System.ComponentModel.IContainer components = null;

        public VennGraphTool(string name)
        {
            this.InitializeComponent();
            // Assigned after InitializeComponent, so it overrides the designer's "VennGraphTool"
            // name; OnFormClosed reports this value to the add-in.
            this.Name = name;
            // Keeps only the text before the first '|': "Book1|venn" gives "Book1", and a name
            // without '|' is used whole.
            bookName = name.Split('|')[0];
        }
        private void OnLoad(object sender, EventArgs e)
        {
            Globals.ExDEGAAddIn.GetGOTool(bookName);
            GOAnalysisToolPane goAnalysisToolPane = Globals.ExDEGAAddIn.GetAnalysisTool(bookName);
            // The pane stays disabled while this tool is open; OnFormClosed enables it again.
            goAnalysisToolPane.Page.IsEnabled = false;

            this.vennDiagramTool2.OnLoaded();
            // Subscribed after OnLoaded, so the editor's events reach OnView and OnAll from here
            // on.
            this.vennDiagramTool2.OnView += new Action<IVennDiagramModel>(OnView);
            this.vennDiagramTool2.OnAll += new Action(OnAll);

            VennGraph graph = new VennGraph();
            this.vennController = graph as IVennGraphController;
            this.pageTransition1.TransitionType = WpfPageTransitions.PageTransitionType.Fade;
            this.pageTransition1.ShowPage(graph);
        }
        private void OnRemoveSelectedGeneGroup()
        {
            // GeneGroupList is static on BaseVennDiagramModel, so clearing it removes the GO
            // filter for every Venn model built afterwards.
            Models.BaseVennDiagramModel.GeneGroupList.Clear();
        }
        /// <summary>
        /// Keeps the shared list free of duplicates: a checked group is added only if absent, and
        /// an unchecked one is removed, which does nothing when it is missing.
        /// </summary>
        private void OnSelectedGeneGroup(string groupName, bool check)
        {
            if (check)
            {
                if (!Models.BaseVennDiagramModel.GeneGroupList.Contains(groupName))
                {
                    Models.BaseVennDiagramModel.GeneGroupList.Add(groupName);
                }
            }
            else
            {
                Models.BaseVennDiagramModel.GeneGroupList.Remove(groupName);
            }
        }
        private void OnAll()
        {
            this.vennController.FilterAllRegionGenes();
        }
        private void OnView(IVennDiagramModel model)
        {
            // A count of 4 or more picks the four-set page, 3 the three-set and 2 the two-set.
            // With fewer than two samples no page changes, and the model goes to whichever page is
            // already shown.
            string theme = VennDiagramTool2.Theme;
            if (model.SampleCount >= 4)
            {
                VennGraph_4 graph = new VennGraph_4(theme);
                this.pageTransition1.ShowPage(graph);
                this.vennController = graph;
            }
            else if (model.SampleCount >= 3)
            {
                VennGraph_3 graph = new VennGraph_3(theme);
                this.pageTransition1.ShowPage(graph);
                this.vennController = graph;
            }
            else if (model.SampleCount >= 2)
            {
                VennGraph_2 graph = new VennGraph_2(theme);
                this.pageTransition1.ShowPage(graph);
                this.vennController = graph;
            }

            this.vennController.SetModel(model);
        }

        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            Globals.ExDEGAAddIn.GetGOTool(bookName);
            GOAnalysisToolPane goAnalysisToolPane = Globals.ExDEGAAddIn.GetAnalysisTool(bookName);
            goAnalysisToolPane.Page.IsEnabled = true;
            // Reports the name set in the constructor, the full name including any '|' part.
            Globals.ExDEGAAddIn.ClosedTool(this.Name);
        }

        private void elementHost2_ChildChanged(object sender, System.Windows.Forms.Integration.ChildChangedEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Releases designer components only on an explicit dispose, not during finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VennGraphTool));
            this.pageTransition = new System.Windows.Forms.Integration.ElementHost();
            this.pageTransition1 = new WpfPageTransitions.PageTransition();
            this.elementHost2 = new System.Windows.Forms.Integration.ElementHost();
            this.vennDiagramTool2 = new ExcelAddIn1.Controls.VennDiagramTool2();
            this.SuspendLayout();
            // 
            // pageTransition
            // 
            this.pageTransition.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pageTransition.Location = new System.Drawing.Point(0, 0);
            this.pageTransition.Margin = new System.Windows.Forms.Padding(0);
            this.pageTransition.Name = "pageTransition";
            this.pageTransition.Size = new System.Drawing.Size(854, 621);
            this.pageTransition.TabIndex = 0;
            this.pageTransition.Text = "pageTransition";
            this.pageTransition.Child = this.pageTransition1;
            // 
            // elementHost2
            // 
            this.elementHost2.Dock = System.Windows.Forms.DockStyle.Right;
            this.elementHost2.Location = new System.Drawing.Point(857, 0);
            this.elementHost2.Name = "elementHost2";
            this.elementHost2.Size = new System.Drawing.Size(238, 621);
            this.elementHost2.TabIndex = 1;
            this.elementHost2.Text = "elementHost2";
            this.elementHost2.ChildChanged += new System.EventHandler<System.Windows.Forms.Integration.ChildChangedEventArgs>(this.elementHost2_ChildChanged);
            this.elementHost2.Child = this.vennDiagramTool2;
            // 
            // VennGraphTool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1095, 621);
            this.Controls.Add(this.elementHost2);
            this.Controls.Add(this.pageTransition);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(900, 600);
            this.Name = "VennGraphTool";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Venn Diagram Analysis";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnFormClosed);
            this.Load += new System.EventHandler(this.OnLoad);
            this.ResumeLayout(false);
        }
    }
}
