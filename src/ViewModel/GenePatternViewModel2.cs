/*
 * Builds a chain of comparisons between sample averages and filters the report to the rows that
 * satisfy all of them. Samples lists the distinct control and external names of the report's
 * compares, and each condition picks one sample and an operator. PatternSearch compares each
 * condition's average column with the next condition's column, joins the comparisons with AND, and
 * passes the matching primary keys to FilterWithKey.
 */
using Syncfusion.UI.Xaml.Charts;
using Syncfusion.Windows.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;  
using System.Linq;
using System.Resources;
using ExcelAddIn1;
using System.Windows.Controls;
using System.Data;
using Microsoft.Office.Tools.Excel;
using Newtonsoft.Json.Linq;

namespace ExcelAddIn1.ViewModel
{
    public class GenePatternViewModel2 : NotificationObject
    {
        private List<string> Samples;
        private List<string> operators;
        public ObservableCollection<ConditionModel> Conditions { get; set; }

        public GenePatternViewModel2()
        {
            PopulateSamples();
            PopulateOperators();
            Conditions = new ObservableCollection<ConditionModel>();
            // Starts with two conditions, the fewest the chain needs. With fewer than two samples,
            // AddCondition shows its message instead.
            AddCondition();
            AddCondition();
        }

        public void AddCondition()
        {
            // Each new condition takes the sample at its own index, so the list cannot outgrow
            // Samples. With samples A, B and C, the third condition defaults to C.
            if (Conditions.Count == Samples.Count)
            {
                MessageBox.Show("조건의 개수는 샘플의 개수보다 많을 수 없습니다.");
            }
            else
            {
                int count = Conditions.Count;
                var sampleName = Samples[count];
                Conditions.Add(new ConditionModel() { SampleName = sampleName, Pattern = "=" });
            }
        }

        public void DelCondition()
        {
            // Two conditions is the minimum, and removal always takes the last one.
            if (Conditions.Count == 2)
            {
                MessageBox.Show("더이상 조건을 삭제 할 수 없습니다.");
            }
            else
            {
                int count = Conditions.Count;
                Conditions.RemoveAt(count - 1);
            }
        }
        public void PatternSearch()
        {
            var report = Globals.ExDEGAAddIn.CurrentReport;
            var table = report.GetDataTable();
            string expression = string.Empty;
            int count = Conditions.Count;

            // Condition i's Pattern compares its sample with condition i+1's sample, so the last
            // Pattern is never read. Conditions A with >, B with < and C give
            // [A_Avg_NRC_Log2]>[B_Avg_NRC_Log2] AND [B_Avg_NRC_Log2]<[C_Avg_NRC_Log2].
            for (int i = 0; i < (count - 1); i++)
            {
                if (i != (count - 2))
                {
                    expression = expression + "[" + Conditions[i].SampleName + "_Avg_NRC_Log2]" + Conditions[i].Pattern;
                    expression = expression + "[" + Conditions[i + 1].SampleName + "_Avg_NRC_Log2]";
                    expression += (" AND ");
                }
                else {
                    expression = expression + "[" + Conditions[i].SampleName + "_Avg_NRC_Log2]" + Conditions[i].Pattern;
                    expression = expression + "[" + Conditions[i + 1].SampleName + "_Avg_NRC_Log2]";
                }
            }

            // DataTable.Select evaluates the joined expression, and each match's primary key is
            // read as a string.
            DataRow[] selected = table.Select(expression);
            var keys = selected.AsEnumerable().Select(r => r.Field<string>(report.PrimaryKey)).ToList();
            Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(keys.ToArray(), true);
        }





        public List<string> SampleComboBoxItemsSource
        {
            get { return Samples; }
        }

        private void PopulateSamples()
        {
            Samples = new List<string>();
            var report = Globals.ExDEGAAddIn.CurrentReport;
            // For each compare, the control name is added before the external name, and each name
            // is added only on its first appearance.
            foreach (string s in report.Compares)
            {
                string controlGroup = report.GetControlName(s);
                string groupName = report.GetExternalName(s);
                if (!Samples.Contains(controlGroup))
                {
                    Samples.Add(controlGroup);
                }
                if (!Samples.Contains(groupName))
                {
                    Samples.Add(groupName);
                }
            }
        }

        public List<string> ComboBoxItemsSource
        {
            get { return operators; }
        }

        /// <summary>
        /// These are comparison operators of the DataTable expression syntax. New conditions
        /// default to "=".
        /// </summary>
        private void PopulateOperators()
        {
            operators = new List<string>();
            operators.Add("<");
            operators.Add(">");
            operators.Add("=");
        }

        public class ConditionModel : NotificationObject
        {
            private string _name;
            public string SampleName
            {
                get
                {
                    return _name;
                }
                set
                {
                    _name = value;
                    RaisePropertyChanged("SampleName");
                }
            }

            private string pattern;
            public string Pattern
            {
                get
                {
                    return pattern;
                }
                set
                {
                    pattern = value;
                    RaisePropertyChanged("Pattern");
                }
            }

        }

    }
}
