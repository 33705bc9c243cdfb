/*
 * Uses the same filter-panel pattern as DataFilterViewModel, but over the report's distinct
 * compare groups, with expressions from report.GetSignificantExpressions. Ticking an item or
 * changing its direction runs Filter again. Filter keeps UserInfo.FilterSamples in step with the
 * ticked names and passes the joined expression, with AND for Type 1 and OR otherwise, to
 * report.Filter. Items are built once in the constructor, and the Type setter only records how
 * expressions are joined.
 */
using Syncfusion.Windows.Controls;
using Syncfusion.Windows.Shared;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.Windows;

namespace ExcelAddIn1.ViewModel
{
    public class DataFiltersViewModel : NotificationObject
    {
        public bool IsEnabled { get => isEnabled; set { isEnabled = value; RaisePropertyChanged("IsEnabled"); } }
        public ObservableCollection<ElementModel> CompareGroupItems { get; set; }



        public bool IsSelectAll { get => isSelectAll; set { isSelectAll = value; RaisePropertyChanged("IsSelectAll"); } }
        public string IsUpDn { get => isUpDn; set { isUpDn = value; RaisePropertyChanged("IsUpDn"); } }
        /// <summary>
        /// The value is a percentage, and Filter divides it by 100, so 2.5 becomes 0.025.
        /// </summary>
        public float RelativeAbundance { get => relativeAbundance; set { relativeAbundance = value; RaisePropertyChanged("RelativeAbundance"); Filter(); } }

        public float pValue { get => Globals.ExDEGAAddIn.CurrentReport.UserInfo.PValue; set { Globals.ExDEGAAddIn.CurrentReport.UserInfo.PValue = value; Filter(); RaisePropertyChanged("pValue"); } }

        /// <summary>
        /// Changing Type does not run Filter. The new joining takes effect at the next pass.
        /// </summary>
        public int Type { get => type; set {
                type = value;
                RaisePropertyChanged("Type");
            } }

        private bool isEnabled = true;
        private bool isSelectAll = false;
        private float relativeAbundance = 0;

        private string isUpDn;
        private int type = 1;
        private List<string> compareGroups;
        public DataFiltersViewModel()
        {
            // Any exception is swallowed, which leaves CompareGroupItems unset if there is no
            // current report.
            try
            {
                Globals.ExDEGAAddIn.CurrentReport.UserInfo.DataFiltersViewModel = this;
                compareGroups = new List<string>();
                var report = Globals.ExDEGAAddIn.CurrentReport;
                // Repeated group names are kept once, in the order they first appear.
                foreach (string s in report.CompareGroups)
                {
                    if (!compareGroups.Contains(s))
                    {
                        compareGroups.Add(s);
                    }
                }
                PopulateCompareGroups();
            }
            catch
            {
            }
        }
        /// <summary>
        /// model is assigned before IsUpDn, so adding each item already runs Filter over the items
        /// built so far.
        /// </summary>
        private void PopulateCompareGroups()
        {
            CompareGroupItems = new ObservableCollection<ElementModel>();
            foreach (string s in compareGroups)
            {
                CompareGroupItems.Add(new ElementModel() { IsSelected = false, Name = s, model = this, IsUpDn = "Both" });
            }
            RaisePropertyChanged("CompareGroupItems");
        }
        /// <summary>
        /// Each ticked name is added to FilterSamples once and each unticked name is removed. If
        /// groups G1 and G2 are ticked under Type 1, the result is exprG1 AND exprG2. Otherwise the
        /// parts use FeatureType.Dn and are joined with OR.
        /// </summary>
        public void Filter()
        {
            var report = Globals.ExDEGAAddIn.CurrentReport;
            float relativeAbundance = RelativeAbundance / 100;
            float pValue = this.pValue;
            string filter = string.Empty;
            foreach (var item in this.CompareGroupItems)
            {
                if (item.IsSelected)
                {
                    if (!report.UserInfo.FilterSamples.Contains(item.Name))
                        report.UserInfo.FilterSamples.Add(item.Name);
                    // The separator comes only between parts, never before the first one.
                    if (!string.IsNullOrEmpty(filter))
                    {
                        filter += type == 1 ? " AND " : " OR ";
                    }
                    if (type == 1)
                    {
                        filter += report.GetSignificantExpressions(item.Name, relativeAbundance, pValue, FeatureType.Both);
                    }
                    else
                    {
                        filter += report.GetSignificantExpressions(item.Name, relativeAbundance, pValue, FeatureType.Dn);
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
       
        public void UnSelectAll()
        {
            IsSelectAll = false;
            foreach (var item in CompareGroupItems)
            {
                // Clearing model stops each reset from running a filter pass. The link is restored
                // once the item is reset.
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
            foreach (var item in CompareGroupItems)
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
        /// Unlike the DataFilterViewModel item, ticking and unticking both run the plain Filter
        /// pass.
        /// </summary>
        public class ElementModel : NotificationObject
        {
            public DataFiltersViewModel model;

            private bool isSelected;

            public bool IsSelected { get => isSelected; set { isSelected = value; RaisePropertyChanged("IsSelected"); model?.Filter(); } }
            private string name;

            public string Name { get => name; set { name = value; RaisePropertyChanged("Name"); } }
            private string isUpDn;

            public string IsUpDn { get => isUpDn; set { isUpDn = value; RaisePropertyChanged("IsUpDn"); model?.Filter(); } }
            private string isUpDnState = "Both";

            public string IsUpDnState { get => isUpDnState; set { isUpDnState = value; RaisePropertyChanged("IsUpDnState"); } }
        }
    }
}
