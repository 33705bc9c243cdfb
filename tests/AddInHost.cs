using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Excel = Microsoft.Office.Interop.Excel;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ExcelAddIn1.Tests
{
    /// <summary>
    /// Plays Excel for the tests: one add-in per test process, loaded into the Excel stand-in as
    /// the add-in runtime loads it, and report workbook files written for each test.
    /// </summary>
    public static class AddInHost
    {
        private static ExDEGAAddIn addIn;

        public static readonly StringWriter Log = new StringWriter();

        public static Excel.Application Excel { get; private set; }

        public static ExDEGAAddIn AddIn
        {
            get
            {
                if (addIn == null)
                {
                    Excel = new Excel.Application() { Log = Log };
                    var factory = new Microsoft.Office.Tools.Excel.ApplicationFactory(Excel);
                    addIn = new ExDEGAAddIn(factory, null);
                    addIn.Load();
                    addIn.LoadRibbons();
                }
                return addIn;
            }
        }

        /// <summary>
        /// Runs the action, closing each WinForms message box it shows, as a user clicking it away;
        /// gives the texts of the boxes shown.
        /// </summary>
        public static List<string> ClosingMessageBoxes(System.Action action)
        {
            var shown = new List<string>();
            var timer = new System.Windows.Forms.Timer() { Interval = 20 };
            timer.Tick += (s, e) =>
            {
                foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms)
                {
                    if (form.GetType().Name == "MessageBoxForm")
                    {
                        var textField = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                        shown.Add(textField?.GetValue(form) as string);
                        form.Close();
                        break;
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return shown;
        }

        /// <summary>Writes a workbook file of these sheets and opens it in the stand-in.</summary>
        public static Excel.Workbook Open(string name, params Sheet[] sheets)
        {
            var unused = AddIn;
            string dir = Path.Combine(Path.GetTempPath(), "exmega-tests-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, JsonConvert.SerializeObject(new { Sheets = sheets }));
            return Excel.OpenWorkbook(path);
        }

        public class Sheet
        {
            public string Name;
            public List<List<object>> Cells = new List<List<object>>();
            public Dictionary<string, string> CustomProperties = new Dictionary<string, string>();
        }

        /// <summary>
        /// A report sheet of a metagenome report: group titles in row 1, headers in row 2 ("ID",
        /// "ASV", the taxon ranks, then per sample _RA and _FC), one row per ID, and the report's
        /// properties with one JSON array per column.
        /// </summary>
        public static Sheet Report(string version, string[] samples, params object[][] rows)
        {
            var headers = new List<string> { "ID", "ASV", "Phylum_Taxon" };
            foreach (var s in samples)
            {
                headers.Add(s + "_RA");
                headers.Add(s + "_FC");
            }
            return Report(version, samples, headers.ToArray(), headers.ToArray(), rows);
        }

        /// <summary>The same with the table's columns and the sheet's header row given.</summary>
        public static Sheet Report(string version, string[] samples, string[] columns, string[] sheetHeaders, object[][] rows)
        {
            var sheet = new Sheet { Name = "Report" };
            sheet.Cells.Add(columns.Select((h, i) => (object)(i == 0 ? "Report" : null)).ToList());
            sheet.Cells.Add(sheetHeaders.Cast<object>().ToList());
            foreach (var row in rows)
                sheet.Cells.Add(row.ToList());
            var p = sheet.CustomProperties;
            p["Company"] = "lordalor";
            p["SheetID"] = "Report";
            p["Version"] = version;
            p["ReportType"] = "STANDARD";
            p["AnalysisType"] = "MetaGenome";
            p["SampleList"] = JsonConvert.SerializeObject(samples);
            p["GeneGroupList"] = "[]";
            p["GeneGroupCompareList"] = "[]";
            p["Feature Count"] = "2";
            p["DataHeaders"] = JsonConvert.SerializeObject(columns);
            for (int c = 0; c < columns.Length; c++)
                p[columns[c]] = JsonConvert.SerializeObject(rows.Select(r => r[c]));
            return sheet;
        }

        /// <summary>Opens the report workbook, reads its report and registers it: the current report.</summary>
        public static BaseReport_meta OpenReport(string name, Sheet sheet)
        {
            return OpenReport(Open(name, sheet));
        }

        public static BaseReport_meta OpenReport(Excel.Workbook wb)
        {
            var info = new ReportInfo(wb);
            info.IsLORDALOR();
            var report = ReportFactory.Create(info);
            report.GenerateReportData();
            AddIn.AddReport(wb.Name, report);
            return report;
        }
    }
}
