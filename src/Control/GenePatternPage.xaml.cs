/*
 * Window code-behind that forwards its add, delete and search buttons to the GenePatternViewModel
 * held in DataContext. The calls are null-conditional, so each button does nothing when
 * DataContext is not that view model. All pattern state and search logic stay in the view model,
 * and the window only routes clicks.
 */
using System.Windows;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Shared;

namespace ExcelAddIn1.Control
{
    /// <summary>
    /// GenePatternPage.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class GenePatternPage : ChromelessWindow
    {
        public GenePatternPage()
        {
            InitializeComponent();
        }

        private void OnAddPattern(object sender, RoutedEventArgs e)
        {
            ViewModel.GenePatternViewModel genePatternViewModel = DataContext as ViewModel.GenePatternViewModel;
            genePatternViewModel?.AddCondition();
        }

        private void OnDelPattern(object sender, RoutedEventArgs e)
        {
            ViewModel.GenePatternViewModel genePatternViewModel = DataContext as ViewModel.GenePatternViewModel;
            genePatternViewModel?.DelCondition();
        }

        private void OnPatternSearch(object sender, RoutedEventArgs e)
        {
            ViewModel.GenePatternViewModel genePatternViewModel = DataContext as ViewModel.GenePatternViewModel;
            genePatternViewModel?.PatternSearch();
        }
    }
}
