/*
 * Code-behind for a plain user control; its constructor only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace ExcelAddIn1.Controls
{
    /// <summary>
    /// VennGraph.xaml の相互作用ロジック
    /// </summary>
    public partial class VennGraph : UserControl
    {
        public VennGraph()
        {
            this.InitializeComponent();
        }
    }
}
