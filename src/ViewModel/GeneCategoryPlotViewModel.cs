/*
 * Builds data for a per-taxon pie chart from the report's table and turns a clicked slice into a
 * report filter. Update keeps only the rows whose taxon is listed in UserInfo.FindTaxon. For each
 * sample in UserInfo.FilterSamples, it then sums that sample's count column per taxon and adds one
 * Model per taxon to Data. PieChart_Selected filters the report to the clicked taxon, within the
 * rows whose keys are in UserInfo.FindIDS.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Syncfusion.Windows.Shared;
using Syncfusion.UI.Xaml.Charts;
using System;
using System.Windows.Controls;
using System.Linq;
using System.Data;

namespace ExcelAddIn1.ViewModel
{
    public class GeneCategoryPlotViewModel : NotificationObject
    {
        public IList<Model> Data { get; set; }
        public ObservableCollection<Sales> SalesCollection { get; set; }
        private float yMaximum = 0;
        public float YMaximum { get => yMaximum; set { yMaximum = value; RaisePropertyChanged("YMaximum"); } }

        public string TaxonType { get; set; }

        public GeneCategoryPlotViewModel()
        {
        }

        /// <summary>
        /// Builds one pie slice per taxon for each sample in FilterSamples. A slice's percent is
        /// the taxon's summed fold-change count divided by that sample's total, e.g. 30 / 120 = 0.25.
        /// </summary>
        public void Update( string taxonType, bool ifGroupChecked)
        {
            try
            {
                SalesCollection = new ObservableCollection<Sales>();
                Data = new List<Model>();
                // Column names are built from text, so taxonType "X" reads column "X_Taxon".
                var taxon = taxonType + "_Taxon";
                var report = Globals.ExDEGAAddIn.CurrentReport;
                var table = report.GetDataTable();

                // CopyToDataTable throws on an empty sequence. When no row matches FindTaxon, the
                // catch ends Update with Data empty.
                var dt = table.AsEnumerable().Where(r => report.UserInfo.FindTaxon.Contains(r[taxon])).CopyToDataTable();//1. 개체수
                // The total is reset for each sample, so each sample is divided by its own sum.
                int getCategoryFilterCountBefore = 0;
                DataTable dtAfter = new DataTable();
                String target = string.Empty;

                foreach (string sample in report.UserInfo.FilterSamples)
                {
                    if (ifGroupChecked == true) {
                        // Group mode reads the sample name plus "_AVFC", and compare mode reads
                        // the sample name plus "_FC".
                        target = sample + "_AVFC";
                    }
                    else
                    {
                        target = sample + "_FC";
                    }
                    
                    getCategoryFilterCountBefore = 0;
                    foreach (DataRow r in dt.Rows)
                    {
                        int categoryFilteredCount = Convert.ToInt32(r[target]);
                        getCategoryFilterCountBefore += categoryFilteredCount;
                    }


                    // Every row is kept, so two rows that have the same taxon and the same count
                    // both add to the sum.
                    var grouped = dt.DefaultView.ToTable(false, taxon, target);

                    // A column's DataType can change only while the table has no rows. The schema
                    // is therefore cloned and retyped first, and rows are imported afterwards so
                    // their values are converted to string and int for Field reads.
                    var newTable = grouped.Clone();

                    newTable.Columns[0].DataType = typeof(string);
                    newTable.Columns[1].DataType = typeof(int);


                    foreach (DataRow row in grouped.Rows)
                    {
                        newTable.ImportRow(row);
                    }

                    // Sums the count per taxon. Rows (a,10), (a,20) and (b,90) give a=30 and b=90,
                    // against a total of 120.
                    dtAfter = newTable.AsEnumerable().GroupBy(g => g.Field<string>(taxon)).Select(g =>
                    {

                        var row = grouped.NewRow();
                        row[taxon] = g.Key;
                        row[target] = g.Sum(r => r.Field<int>(target));
                        return row;

                    }).CopyToDataTable();//1-2. 개체수


                    //2. 1/3에 대해서  1-2 의 %비율, 1-2 =  %를 그려라 
                    foreach (DataRow r in dtAfter.Rows)
                    {
                        string category = r[taxon].ToString();
                        int categoryFilteredCount = Convert.ToInt32(r[target]);

                        // This is decimal division. A total of 0 makes it throw, and the catch
                        // ends Update.
                        decimal categoryPercent = (decimal)categoryFilteredCount / getCategoryFilterCountBefore;

                        // Entries from every sample go into the same Data list. Count carries the
                        // sample's total for the tooltip.
                        Data.Add(new Model() { Category = category, Percent = categoryPercent , Count = getCategoryFilterCountBefore, SignificantCount = categoryFilteredCount});
                        

                    }

                }
            }
            catch (Exception ae)
            {
                // The error is only written to the console, and Data keeps any entries added
                // before it occurred.
                Console.WriteLine(ae);
            }

        }
        /// <summary>
        /// Kept between clicks, so the subset built on the first click is reused.
        /// </summary>
        public DataView view = new DataView();

        public int timeCount = 0;
        internal void PieChart_Selected(ChartSegment selectedSegment) {

            // timeCount counts clicks. Only the first click builds the subset of rows whose
            // primary key is in FindIDS, and later clicks reuse that view.
            timeCount++;

            Model model = selectedSegment.Item as Model;
            if (model == null)
                return;
            var report = Globals.ExDEGAAddIn.CurrentReport;
            var table = report.GetDataTable();

            if (timeCount == 1) {

                view = table.AsEnumerable().Where(r => report.UserInfo.FindIDS.Contains(r[report.PrimaryKey])).AsDataView();
                // report.table is swapped for a copy of the subset while Filter runs, and then set
                // back to the full table.
                report.table = view.ToTable();
            }
            else
            {

                report.table = view.ToTable();

            }


            string filter = string.Empty;

            var taxon = TaxonType + "_Taxon";
            // Single quotes are doubled for the expression syntax, so category a'b gives (X_Taxon
            // = 'a''b'). A null category matches the empty string.
            filter = "(" + taxon + " = " + "'" + (model.Category ?? string.Empty).Replace("'", "''") + "'" + ")";

            report.Filter(filter);

            report.table = table;

        }



        public class Model
        {
            public string Category { get; set; }
            public decimal Percent { get; set; }
            public int Count { get; set; }
            public int SignificantCount { get; set; }

            /// <summary>
            /// Tooltip text on three lines: the taxon, then the sample total, then this taxon's
            /// count.
            /// </summary>
            public string Info { get => Category + "\nTotal Count: " + Count + "\nSignificant Count: " + SignificantCount ; }
            public List<string> Genes { get; set; }



        }

        public class Sales
        {
            public string Category { get; set; }
            /// <summary>
            /// 윗쪽 넓이 비율
            /// </summary>
            public double UpPercent { get; set; }
            /// <summary>
            /// 아래쪽 넓이 비율
            /// </summary>
            public double DnPercent { get; set; }
            /// <summary>
            /// 전체길이중 윗쪽 비율
            /// </summary>
            public double Up { get; set; }
            /// <summary>
            /// 전체길이중 아래쪽 비율
            /// </summary>
            public double Down { get; set; }


            public List<string> UpGenes { get; set; }
            public List<string> DownGenes { get; set; }
        }
    }
}
