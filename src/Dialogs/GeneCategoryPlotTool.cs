/*
 * A Windows Forms dialog that hands the taxon type and group flag to its hosted GeneCategoryPlot
 * control.
 */
using ExcelAddIn1.Control;
using ExcelAddIn1.Controls;
using ExcelAddIn1.Properties;
using System.Windows.Forms;

namespace ExcelAddIn1.Dialogs
{
    public partial class GeneCategoryPlotTool : Form
    {
        public GeneCategoryPlotTool(string taxonType,bool ifGroupChecked)
        {
            InitializeComponent(taxonType,ifGroupChecked);
        }

    }
}
