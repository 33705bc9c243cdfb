/*
 * Lets the user build a chain of comparisons between sample columns and filter the current report
 * to the genes that satisfy all of them. Sample names come from the report's compares and appear
 * in the order they were first seen. The constructor loads samples and operators before it creates
 * two conditions, because AddCondition reads Samples. Conditions grow and shrink only at the end,
 * which keeps each one's default sample tied to its position. PatternSearch turns the list into
 * one DataTable.Select filter and passes the matching primary keys to the report's key filter.
 */
using Syncfusion.Windows.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;

namespace ExcelAddIn1.ViewModel
{
    public class GenePatternViewModel : NotificationObject
    {
        /// <summary>
        /// Distinct sample names in first-seen order; it caps how many conditions can exist and
        /// supplies each new condition's default sample.
        /// </summary>
        private List<string> Samples;
        private ObservableCollection<ConditionModel> _conditions;
        public ObservableCollection<ConditionModel> Conditions
        {
            get
            {
                return this._conditions;
            }
            set
            {
                this._conditions = value;
            }
        }

        public GenePatternViewModel()
        {
            PopulateSamples();
            PopulateOperators();
            Conditions = new ObservableCollection<ConditionModel>();
            AddCondition();
            AddCondition();
        }

        public void AddCondition()
        {
            // With as many conditions as samples, there is no unused sample to default to, so a
            // message is shown and nothing is added.
            if (Conditions.Count() == Samples.Count())
            {
                MessageBox.Show("조건의 개수는 샘플의 개수보다 많을 수 없습니다.");
            }
            else
            {
                // The new condition takes the sample at its own index: with samples [X, Y, Z] and
                // two conditions, the third defaults to Z.
                int count = Conditions.Count();
                string name = Samples[count];
                Conditions.Add(new ConditionModel() { SampleName = name, Pattern = "="});
            }
        }

        public void DelCondition()
        {
            // At least two conditions are kept because one comparison needs a pair; otherwise the
            // last condition is removed.
            if (Conditions.Count() == 2)
            {
                MessageBox.Show("더이상 조건을 삭제 할 수 없습니다.");
            }
            else
            {
                int count = Conditions.Count();
                Conditions.RemoveAt(count - 1);
            }
        }

        public void PatternSearch()
        {
            BaseReport_meta report = Globals.ExDEGAAddIn.CurrentReport;
            DataTable dataTable = report.GetDataTable();
            string query = "";
            // N conditions give N-1 comparisons, and condition i's Pattern compares its column
            // with condition i+1's. For A "<", B ">", C "=" the filter is
            // "[A_Avg_NRC_Log2]<[B_Avg_NRC_Log2] AND [B_Avg_NRC_Log2]>[C_Avg_NRC_Log2]", so the
            // last condition's Pattern is never read.
            int _count = Conditions.Count() - 1;
            for(int i = 0; i < _count; i++)
            {
                if (i != _count - 1)
                {
                    query += "[" + Conditions[i].SampleName + "_Avg_NRC_Log2]" + Conditions[i].Pattern;
                    query += "[" + Conditions[i + 1].SampleName + "_Avg_NRC_Log2]";
                    query += " AND ";
                }
                else
                {
                    query += "[" + Conditions[i].SampleName + "_Avg_NRC_Log2]" + Conditions[i].Pattern;
                    query += "[" + Conditions[i + 1].SampleName + "_Avg_NRC_Log2]";
                }
            } 

            DataRow[] foundRows = dataTable.Select(query);

            // Rows are reduced to their values in the report's primary key column, which is the
            // form FilterWithKey accepts.
            List<string> keys = foundRows.AsEnumerable().Select(r => r.Field<string>(report.PrimaryKey)).ToList();
            report.FilterWithKey(keys.ToArray(), true);
        }

        public List<string> SampleComboBoxItemsSource
        {
            get
            {
                return this.Samples;
            }
        }

        private void PopulateSamples()
        {
            Samples = new List<string>();
            BaseReport_meta curReport = Globals.ExDEGAAddIn.CurrentReport;
            // A sample can be the control in one compare and the external in another, so both
            // names are checked before adding.
            foreach (string com in curReport.Compares)
            {
                var controlName = curReport.GetControlName(com);
                var externalName = curReport.GetExternalName(com);
                if (!Samples.Contains(controlName))
                {
                    Samples.Add(controlName);
                }
                if (!Samples.Contains(externalName))
                {
                    Samples.Add(externalName);
                }
            }
        }

        private List<string> operators;
        public List<string> ComboBoxItemsSource
        {
            get
            {
                return this.operators;
            }
        }

        private void PopulateOperators()
        {
            // These symbols are inserted verbatim into the DataTable.Select expression, so each
            // one must be a valid comparison operator there.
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
                    return this._name;
                }
                set
                {
                    this._name = value;
                    this.RaisePropertyChanged("SampleName");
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
                    this.RaisePropertyChanged("Pattern");
                }
            }
        }
    }
}
