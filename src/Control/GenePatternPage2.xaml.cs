/*
 * Code-behind that only loads the control's XAML; it has no handlers or state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Shared;

namespace ExcelAddIn1.Control
{
    /// <summary>
    /// GenePatternPage2.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class GenePatternPage2 : UserControl
    {
        public GenePatternPage2()
        {
            InitializeComponent();
        }
    }
}
