using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;

namespace ExcelAddIn1
{
    /// <summary>
    /// Base of the updaters that turn a report sheet of an old layout into the current one. The
    /// old layout has the group titles in the first row, the column names in the second row and
    /// the data from the third row on.
    /// </summary>
    public abstract class ReportUpdater
    {
        protected const string LastUpdateVersion = "2.0";

        protected BaseReport_meta report;
        protected Worksheet oReportSheet;
        protected Worksheet oGOSheet;
        protected DataSheet quickGo;
        protected string[] headers;

        /// <summary>
        /// True when every header is a whole cell of the sheet.
        /// </summary>
        protected bool IsReportCheck(Worksheet sheet, string[] checkHeaders)
        {
            foreach (string header in checkHeaders)
            {
                if (sheet.UsedRange.Find(header, System.Type.Missing, System.Type.Missing, XlLookAt.xlWhole) == null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The column names under the group title headers[index]: from its column up to the next
        /// group title, or to the end of the used range.
        /// </summary>
        protected List<string> GetSampleNames(Worksheet sheet, int index)
        {
            List<string> names = new List<string>();
            Range title = sheet.UsedRange.Find(headers[index], System.Type.Missing, System.Type.Missing, XlLookAt.xlWhole);
            if (title == null)
            {
                return names;
            }
            int lastColumn = sheet.UsedRange.Columns.Count;
            for (int col = title.Column; col <= lastColumn; col++)
            {
                if (col > title.Column && ((Range)sheet.Cells[title.Row, col]).Value2 != null)
                {
                    break;
                }
                object name = ((Range)sheet.Cells[title.Row + 1, col]).Value2;
                if (name != null)
                {
                    names.Add(name.ToString());
                }
            }
            return names;
        }

        protected List<string> GetKeyData(string key, bool filter)
        {
            return report.GetKeyData(key, filter);
        }

        protected List<T> GetKeyData<T>(string key, string sample)
        {
            return report.GetKeyData<T>(key, sample);
        }

        /// <summary>
        /// The report's column of a quick GO: "O" on the rows of its genes.
        /// </summary>
        protected List<string> GetQuickGOFlags(string go)
        {
            return report.GetKeyData(go, false);
        }

        protected string GetExternalName(string sampleName)
        {
            return report.GetExternalName(sampleName);
        }
    }

    /// <summary>
    /// A sheet of a report that lists names in its first column under a header row, as the
    /// "QuickGo" sheet lists the quick GO names.
    /// </summary>
    public class DataSheet
    {
        private Worksheet sheet;

        public DataSheet(Worksheet sheet)
        {
            this.sheet = sheet;
        }

        public List<string> QuickGos
        {
            get
            {
                List<string> names = new List<string>();
                int lastRow = sheet.UsedRange.Rows.Count;
                for (int row = 2; row <= lastRow; row++)
                {
                    object name = ((Range)sheet.Cells[row, 1]).Value2;
                    if (name != null)
                    {
                        names.Add(name.ToString());
                    }
                }
                return names;
            }
        }
    }
}
