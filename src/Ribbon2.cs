using Microsoft.Office.Tools.Ribbon;

namespace ExcelAddIn1
{
    /// <summary>
    /// The add-in's ribbon tab: two toggle buttons that show and hide the gene group pane (left)
    /// and the analysis pane (right) of the active workbook.
    /// </summary>
    public partial class Ribbon2
    {
        private void GOTool_Click(object sender, RibbonControlEventArgs e)
        {
            if (GOTool.Checked)
            {
                Globals.ExDEGAAddIn.OpenGoToolPane();
            }
            else
            {
                Globals.ExDEGAAddIn.CloseGoToolPane();
            }
        }

        private void DEGTool_Click(object sender, RibbonControlEventArgs e)
        {
            if (DEGTool.Checked)
            {
                Globals.ExDEGAAddIn.OpenGoAnalysisToolPane();
            }
            else
            {
                Globals.ExDEGAAddIn.CloseAnalysisToolPane();
            }
        }
    }

    internal sealed partial class ThisRibbonCollection : RibbonCollectionBase
    {
        internal ThisRibbonCollection(RibbonFactory factory)
            : base(factory)
        {
        }

        internal Ribbon2 Ribbon2
        {
            get { return this.GetRibbon<Ribbon2>(); }
        }
    }

    public sealed partial class ExDEGAAddIn
    {
        protected override IRibbonExtension[] CreateRibbonObjects()
        {
            return new IRibbonExtension[] { new Ribbon2() };
        }
    }
}
