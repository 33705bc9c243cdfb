/*
 * Code-behind for a second filter panel that mirrors DataFilter but steps the p-value on the
 * report's DataFiltersViewModel instead. There is no combo box handler here, so taxonomyType is
 * never reassigned. The graph button therefore always passes its initial value to
 * OpenGeneCategoryGraph.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Syncfusion.UI.Xaml.Grid;

namespace ExcelAddIn1.Control
{
    /// <summary>
    /// DataFilters.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class DataFilters : UserControl
    {
        RepeatButton upbutton = null;
        RepeatButton downbutton = null;

        string taxonomyType = string.Empty;

        public DataFilters()
        {
            InitializeComponent();
        }

        private void OnAdvancedFilterTool_Click(object sender, RoutedEventArgs e)
        {

        }

        private void OnGeneCategoryGraph_Click(object sender, RoutedEventArgs e)
        {
            // This opens the graph through DataFilterViewModel, the single-panel view model, and
            // not through the DataFiltersViewModel that the stepper below changes. Nothing happens
            // if DataFilterViewModel is null.
            Globals.ExDEGAAddIn.CurrentReport.UserInfo.DataFilterViewModel?.OpenGeneCategoryGraph(this.taxonomyType);
        }

        private void OnUpDown_PreviewKeyDown(object sender, KeyEventArgs e)
        {

        }

        private void OnUpDown_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Both buttons use the same ladder and direction rule as DataFilter. The sender named
        /// "upbutton" moves one step up (for example 0.01 to 0.05) and any other sender moves one
        /// step down, clamped at 0.001 and 1.0.
        /// </summary>
        private void upbutton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ViewModel.DataFiltersViewModel dataFiltersViewModel = Globals.ExDEGAAddIn.CurrentReport.UserInfo.DataFiltersViewModel;

            RepeatButton repb = sender as RepeatButton;
            List<float> pList = new List<float>() { 0.001f, 0.005f, 0.01f, 0.05f, 0.1f, 0.5f, 1.0f };
            if (repb.Name == "upbutton")
            {
                // A pValue that is not on the ladder gives index -1, so both directions reset it
                // to 0.001.
                int index = pList.IndexOf(dataFiltersViewModel.pValue);
                index = Math.Min(index + 1, pList.Count - 1);
                dataFiltersViewModel.pValue = pList[index];
            }
            else
            {
                int index = pList.IndexOf(dataFiltersViewModel.pValue);
                index = Math.Max(index - 1, 0);
                dataFiltersViewModel.pValue = pList[index];
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {


        }

        private void DataGrid_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {

        }
    }
}
