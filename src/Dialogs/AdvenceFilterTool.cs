/*
 * A Windows Forms dialog whose designer code fills it with a hosted GenePatternPage2 WPF control.
 */
using ExcelAddIn1.Control;
using MySql.Data.MySqlClient;
using Syncfusion.UI.Xaml.Grid;
using Xceed.Wpf.Toolkit;
using System.Windows.Forms;

namespace ExcelAddIn1.Dialogs
{
    public partial class AdvenceFilterTool : Form
    {
        public AdvenceFilterTool()
        {
            InitializeComponent();
            

        }

    }
}
