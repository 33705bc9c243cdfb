/*
 * A task-pane control that hosts a DEGAnalysisPage WPF page in an ElementHost and hands it to
 * callers through Page.
 */
using System.Windows.Forms;
using ExcelAddIn1.Util;
using ExcelAddIn1.Controls;

namespace ExcelAddIn1.TaskPane
{
    public partial class GOAnalysisToolPane : UserControl
    {
        public DEGAnalysisPage Page
        {
            get { return this.goAnalysisPage1; }
        }

        public GOAnalysisToolPane()
        {
            InitializeComponent();
        }

        internal void UnSelectSample()
        {
        }
    }
}
