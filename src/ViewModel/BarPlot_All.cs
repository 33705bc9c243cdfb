/*
 * Builds the table passed to BarProto from the add-in's current report, read once at construction:
 * one row per value of the first *_Taxon column, and one column per compared sample.
 */
using System.Data;
using System.Linq;

namespace ExcelAddIn1.ViewModel
{
    /// <summary>
    /// BarProto of the current report: one column per sample, stacked by the feature counts of
    /// each taxon of the report's first taxon rank.
    /// </summary>
    public class BarPlot_All : BarProto
    {
        public BarPlot_All()
            : base(TaxonCounts(Globals.ExDEGAAddIn.CurrentReport))
        {
        }

        private static DataTable TaxonCounts(BaseReport_meta report)
        {
            DataTable table = report.GetDataTable();
            // First throws InvalidOperationException when no column name ends in _Taxon.
            string taxon = table.Columns.Cast<DataColumn>().First(c => c.ColumnName.EndsWith("_Taxon")).ColumnName;
            DataTable counts = new DataTable();
            counts.Columns.Add(taxon.Replace("_Taxon", string.Empty), typeof(string));
            foreach (string sample in report.Compares)
            {
                counts.Columns.Add(sample, typeof(string));
            }
            foreach (var group in table.AsEnumerable().GroupBy(r => r[taxon].ToString()))
            {
                DataRow row = counts.NewRow();
                row[0] = group.Key;
                foreach (string sample in report.Compares)
                {
                    // Cells that are not double count as 0, and the sum is truncated to long and
                    // stored as text; for example, 2.7 + 1.6 = 4.3 becomes "4".
                    row[sample] = ((long)group.Sum(r => r[sample + "_FC"] is double ? (double)r[sample + "_FC"] : 0)).ToString();
                }
                counts.Rows.Add(row);
            }
            return counts;
        }
    }
}
