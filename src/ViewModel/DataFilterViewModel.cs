/*
 * Drives a filter panel over the current report. Its items are either the report's distinct
 * compares (Type 1) or the group names read from the "Group" worksheet (Type 2), and ticking an
 * item or changing its direction calls back into this view model. Each filter pass walks the
 * items, keeps report.UserInfo.FilterSamples in step with the ticked names, and joins one
 * significance expression per ticked item, with AND for Type 1 and OR otherwise. The joined
 * expression is then handed to the report. The constructor registers the instance on UserInfo, and
 * the ReadValue and pValue thresholds are kept on UserInfo rather than in this object.
 */
using Syncfusion.Windows.Controls;
using Syncfusion.Windows.Shared;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.Windows;
using ExcelAddIn1.Dialogs;
using System.Data;
using System.Linq;

namespace ExcelAddIn1.ViewModel
{
    public class DataFilterViewModel : NotificationObject
    {
        public bool IsEnabled { get => isEnabled; set { isEnabled = value; RaisePropertyChanged("IsEnabled"); } }
        public ObservableCollection<ElementModel> CompareItems { get; set; }

        public bool IsSelectAll { get => isSelectAll; set { isSelectAll = value; RaisePropertyChanged("IsSelectAll"); } }
        public string IsUpDn { get => isUpDn; set { isUpDn = value; RaisePropertyChanged("IsUpDn"); } }
        /// <summary>
        /// The value is stored on the report's UserInfo and the filter runs again at once. No
        /// change notification is raised for it.
        /// </summary>
        public float ReadValue { get => Globals.ExDEGAAddIn.CurrentReport.UserInfo.ReadValue; set { Globals.ExDEGAAddIn.CurrentReport.UserInfo.ReadValue = value; Filter(); } }
        /// <summary>
        /// The value is entered as a percentage, and every filter pass divides it by 100, so 5
        /// becomes 0.05.
        /// </summary>
        public float RelativeAbundance { get => relativeAbundance; set { relativeAbundance = value; RaisePropertyChanged("RelativeAbundance"); Filter(); } }

        private string taxoname;
        public string TaxoName { get => taxoname; set { taxoname = value; RaisePropertyChanged("TaxoName"); } }

        public float pValue { get => Globals.ExDEGAAddIn.CurrentReport.UserInfo.PValue; set { Globals.ExDEGAAddIn.CurrentReport.UserInfo.PValue = value; Filter(); RaisePropertyChanged("pValue"); } }

        private bool ifGroupChecked = false;
        /// <summary>
        /// 1 lists compares and 2 lists groups. Either switch empties FilterSamples and rebuilds
        /// CompareItems, and ifGroupChecked records the choice for the category graph. Any other
        /// value is only stored.
        /// </summary>
        public int Type
        {
            get => type; set
            {
                type = value;
                var report = Globals.ExDEGAAddIn.CurrentReport;
                if (type == 1)
                {
                    report.UserInfo.FilterSamples.Clear();
                    ifGroupChecked = false;
                    PopulateCompares();
                }
                else if (type == 2)
                {
                    report.UserInfo.FilterSamples.Clear();
                    ifGroupChecked = true;
                    PopulateGroup();
                }
                RaisePropertyChanged("Type");
            }
        }

        private bool isEnabled = true;
        private bool isSelectAll = false;
        private float relativeAbundance = 0;

        private string isUpDn;
        private int type = 1;
        private List<string> compares;
        private List<string> compareGroups;
        private List<string> groups;
        
        public DataFilterViewModel()
        {
            // Any exception here is swallowed, so without a current report the view model is left
            // with no items.
            try
            {
                Globals.ExDEGAAddIn.CurrentReport.UserInfo.DataFilterViewModel = this;
                compares = new List<string>();
                var report = Globals.ExDEGAAddIn.CurrentReport;
                // Duplicates in report.Compares are dropped, keeping the order in which names
                // first appear.
                foreach (string s in report.Compares)
                {
                    if (!compares.Contains(s))
                    {
                        compares.Add(s);
                    }
                }
                PopulateCompares();

            }
            catch
            {
            }
        }
        /// <summary>
        /// A new collection replaces the old one, and the change notification tells bindings to
        /// switch to it. Object initializers assign in the order written. IsSelected is set while
        /// model is still null, so it triggers nothing. IsUpDn is set after model, so it runs
        /// Filter over the items added so far.
        /// </summary>
        private void PopulateCompares()
        {
            CompareItems = new ObservableCollection<ElementModel>();
            foreach (string s in compares)
            {
                CompareItems.Add(new ElementModel() { IsSelected = false, Name = s, model = this, IsUpDn = "Both" });
            }
            RaisePropertyChanged("CompareItems");
        }

        /// <summary>
        /// Group names come from the first row of the table read from the "Group" sheet, skipping
        /// column 0. A first row of Label, Ctrl, Treat yields Ctrl and Treat. If the sheet is
        /// missing, a message is shown and the current items stay, although the Type setter has
        /// already cleared FilterSamples.
        /// </summary>
        private void PopulateGroup()
        {
            //Excell목적
            Microsoft.Office.Interop.Excel.Worksheet worksheetSamples;
            worksheetSamples = ExcelUtils.GetWorkSheetByName("Group");

            DataTable table;


            if (worksheetSamples == null)
            {
                MessageBox.Show("Group Info not Found!!!");
            }
            else
            {
                table = ExcelUtils.GetExcelData(worksheetSamples);


                groups = new List<string>();
                for (int i = 1; i < table.Columns.Count; i++)
                {
                    groups.Add(table.Rows[0][i].ToString());
                }

                CompareItems = new ObservableCollection<ElementModel>();

                foreach (string s in groups)
                {
                    CompareItems.Add(new ElementModel() { IsSelected = false, Name = s, model = this, IsUpDn = "Both" });
                }
                RaisePropertyChanged("CompareItems");
            }
        }
        /// <summary>
        /// Ticked names are added to FilterSamples once and unticked names are removed. If A and B
        /// are ticked under Type 1, the result is exprA AND exprB. Under Type 2 the parts use
        /// FeatureType.Dn and are joined with OR. With nothing ticked, an empty filter goes to
        /// report.Filter.
        /// </summary>
        public void Filter()
        {
            var report = Globals.ExDEGAAddIn.CurrentReport;
            float relativeAbundance = RelativeAbundance / 100;
            float pValue = this.pValue;
            string filter = string.Empty;
            foreach (var item in this.CompareItems)
            {
                if (item.IsSelected)
                {
                    if (!report.UserInfo.FilterSamples.Contains(item.Name))
                        report.UserInfo.FilterSamples.Add(item.Name);
                    // The separator is added only after the first part, so the expression never
                    // starts with AND or OR.
                    if (!string.IsNullOrEmpty(filter))
                    {
                        filter += type == 1 ? " AND " : " OR ";
                    }
                    if (type == 1)
                    {
                        filter += report.GetSignificantExpression(item.Name, relativeAbundance, pValue, FeatureType.Both);
                    }
                    else
                    {
                        filter += report.GetSignificantExpression(item.Name, relativeAbundance, pValue, FeatureType.Dn);
                    }
                }
                else
                {
                    if (report.UserInfo.FilterSamples.Contains(item.Name))
                        report.UserInfo.FilterSamples.Remove(item.Name);
                }
            }
            report.Filter(filter);
        }


        /// <summary>
        /// 필터 클리어 
        /// </summary>
        public void FilterClear()
        {
            // Builds the same expression and FilterSamples as Filter, and also collects one column
            // name per ticked item. That name is the item name plus "_RA" for Type 1, or plus
            // "_AVRA" otherwise, such as "Treat_AVRA". The names and TaxoName go to
            // report.FilterClear, which ElementModel calls when an item is unticked.
            var report = Globals.ExDEGAAddIn.CurrentReport;
            float relativeAbundance = RelativeAbundance / 100;
            float pValue = this.pValue;
            string filter = string.Empty;

            string sumRA = string.Empty;
            List<string> SumRA_Type = new List<string>();

            foreach (var item in this.CompareItems)
            {
                if (item.IsSelected)
                {
                    if (Type == 1)
                    {
                        sumRA = item.Name + "_RA";
                    }
                    else
                    {
                        sumRA = item.Name + "_AVRA";
                    }

                    SumRA_Type.Add(sumRA);

                    if (!report.UserInfo.FilterSamples.Contains(item.Name))
                        report.UserInfo.FilterSamples.Add(item.Name);
                    if (!string.IsNullOrEmpty(filter))
                    {
                        filter += type == 1 ? " AND " : " OR ";
                    }
                    if (type == 1)
                    {
                        filter += report.GetSignificantExpression(item.Name, relativeAbundance, pValue, FeatureType.Both);
                    }
                    else
                    {
                        filter += report.GetSignificantExpression(item.Name, relativeAbundance, pValue, FeatureType.Dn);
                    }
                }
                else
                {
                    if (report.UserInfo.FilterSamples.Contains(item.Name))
                        report.UserInfo.FilterSamples.Remove(item.Name);
                }
            }
            report.FilterClear(filter, TaxoName, SumRA_Type);
        }

        /// <summary>
        /// filter + TaxoName + DataTable Refresh
        /// </summary>
        public void FilterReWrite()
        {
            // Runs the same passes as FilterClear, but sends the result, TaxoName and the column
            // list to report.Filter. ElementModel calls this when an item is ticked.
            var report = Globals.ExDEGAAddIn.CurrentReport;
            float relativeAbundance = RelativeAbundance / 100;
            float pValue = this.pValue;
            string filter = string.Empty;

            string sumRA = string.Empty;
            List<string> SumRA_Type = new List<string>();

            foreach (var item in this.CompareItems)
            {
                if (item.IsSelected)
                {
                    if (Type == 1)
                    {
                        sumRA = item.Name + "_RA";
                    }
                    else
                    {
                        sumRA = item.Name + "_AVRA";
                    }

                    SumRA_Type.Add(sumRA);

                    if (!report.UserInfo.FilterSamples.Contains(item.Name))
                        report.UserInfo.FilterSamples.Add(item.Name);
                    if (!string.IsNullOrEmpty(filter))
                    {
                        filter += type == 1 ? " AND " : " OR ";
                    }
                    if (type == 1)
                    {
                        filter += report.GetSignificantExpression(item.Name, relativeAbundance, pValue, FeatureType.Both);
                    }
                    else
                    {
                        filter += report.GetSignificantExpression(item.Name, relativeAbundance, pValue, FeatureType.Dn);
                    }
                }
                else
                {
                    if (report.UserInfo.FilterSamples.Contains(item.Name))
                        report.UserInfo.FilterSamples.Remove(item.Name);
                }
            }
            report.Filter(filter, TaxoName, SumRA_Type);
        }
        public void UnSelectAll()
        {
            IsSelectAll = false;
            foreach (var item in CompareItems)
            {
                // Detaching model stops each IsSelected or IsUpDn change from running a filter
                // pass for every item. The link is restored once the item is reset. IsUpDnState is
                // left unchanged.
                item.model = null;
                if (item.IsSelected)
                    item.IsSelected = false;
                if (item.IsUpDn != "Both")
                    item.IsUpDn = "Both";
                item.model = this;
            }
        }

        private int SelectedElementCount()
        {
            int num = 0;
            foreach (var item in CompareItems)
            {
                if (item.IsSelected)
                {
                    num++;
                }
            }
            return num;
        }

        public bool IsSelectedElement()
        {
            // True when at least one item is ticked.
            return SelectedElementCount() != 0;
        }

        /// <summary>
        /// One entry of the list. Its setters call back into the owning view model whenever model
        /// is set.
        /// </summary>
        public class ElementModel : NotificationObject
        {
            public DataFilterViewModel model;

            private bool isSelected;

            /// <summary>
            /// Ticking runs FilterReWrite and unticking runs FilterClear, both after the change
            /// notification.
            /// </summary>
            public bool IsSelected { get => isSelected; set { isSelected = value; RaisePropertyChanged("IsSelected"); if (isSelected) { model?.FilterReWrite(); } else { model?.FilterClear(); } } }
            private string name;


            /// <summary>
            /// Compare의 이름을 받아옴
            /// </summary>
            public string Name { get => name; set { name = value; RaisePropertyChanged("Name"); } }
            private string isUpDn;

            /// <summary>
            /// Changing the direction runs the plain Filter pass again.
            /// </summary>
            public string IsUpDn { get => isUpDn; set { isUpDn = value; RaisePropertyChanged("IsUpDn"); model?.Filter(); } }
            private string isUpDnState = "Both";

            public string IsUpDnState { get => isUpDnState; set { isUpDnState = value; RaisePropertyChanged("IsUpDnState"); } }
        }

        public void OpenGeneCategoryGraph(string taxonType)
        {

            // If no item or more than one item is ticked, a message is shown and the graph does
            // not open.
            if (SelectedElementCount() != 1)
            {
                MessageBox.Show("Gene Category Graph 는 1개의 비교군을 선택해야 합니다.");
            }
            else
            {
                // ifGroupChecked tells the graph tool whether the items are groups (Type 2) or
                // compares. Excel's active window is passed as the owner.
                GeneCategoryPlotTool s = new GeneCategoryPlotTool(taxonType, ifGroupChecked);
                s.Show(Globals.ExDEGAAddIn.Application.ActiveWindow as System.Windows.Forms.IWin32Window);
            }
        }
    }
}
