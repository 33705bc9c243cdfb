/*
 * Code-behind for a graph panel that passes its button click to OpenGeneGraph on the
 * SelectedGeneGraphViewModel held in DataContext.
 */
using ExcelAddIn1.ViewModel;
using Syncfusion.UI.Xaml.Charts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace ExcelAddIn1.Control
{
    /// <summary>
    /// SelectedGeneGraph.xaml の相互作用ロジック
    /// </summary>
    public partial class SelectedGeneGraph : System.Windows.Controls.UserControl
    {
        public SelectedGeneGraph()
        {
            InitializeComponent();
        }
        
        private void OnGeneGraph_Click(object sender, RoutedEventArgs e)
        {
            // When DataContext is not that view model, the cast gives null and the click does
            // nothing.
            var viewModel = DataContext as SelectedGeneGraphViewModel;
            viewModel?.OpenGeneGraph();
        }

    }
}
