/*
 * Drives the add-in's start-up and workbook events through the test host. It covers the cell menu
 * items, which workbooks become reports and show the ribbon tab, writing a selection to a text
 * file, and dropping task panes when a workbook closes. It also covers sheet activation across
 * several report workbooks, saving a workbook that is not active, and undoing edits to the report
 * sheet. StartReport sets the add-in's OpenReportInfo, runs IsLORDALOR on it and only then calls
 * OnExDEGAStart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Office.Core;
using Xunit;

namespace ExcelAddIn1.Tests
{
    /// <summary>The add-in as its start joins it to the host.</summary>
    public class StartTests
    {
        private static readonly string[] Samples = { "S1" };

        private static bool TabVisible
        {
            // Visibility of the add-in's ribbon tab named Tab1.
            get { return Globals.Ribbons.Ribbon2.Tabs.Single(t => t.Name == "Tab1").Visible; }
        }

        private static AddInHost.Sheet Plain(string name, params object[][] rows)
        {
            var sheet = new AddInHost.Sheet { Name = name };
            foreach (var row in rows)
                sheet.Cells.Add(row.ToList());
            return sheet;
        }

        private static Microsoft.Office.Interop.Excel.Workbook StartReport(string file, params AddInHost.Sheet[] more)
        {
            // Every report opened here is version 4.0 with one sample and two rows, followed by
            // any extra sheets passed in.
            var wb = AddInHost.Open(file, new[] { AddInHost.Report("4.0", Samples,
                new object[] { "id1", "ASV1", "Firmicutes", 0.5, 3 },
                new object[] { "id2", "ASV2", "Bacteroidetes", 0.2, 1 }) }.Concat(more).ToArray());
            AddInHost.AddIn.OpenReportInfo = new ReportInfo(wb);
            AddInHost.AddIn.OpenReportInfo.IsLORDALOR();
            AddInHost.AddIn.OnExDEGAStart();
            return wb;
        }

        [Fact]
        public void StartAddsTheCellMenuItems()
        {
            // The add-in's items are found among the controls of the Cell command bar, the
            // worksheet's right-click menu.
            var controls = AddInHost.AddIn.Application.CommandBars["Cell"].Controls.ToList();

            Assert.Contains(controls, c => c is CommandBarButton && c.Caption == "Write to a Text File");
            Assert.Contains(controls, c => c is CommandBarPopup && c.Caption == "lordalor");
        }

        [Fact]
        public void WorkbookThatIsNoReportIsLeftAloneAndHidesTheTab()
        {
            var wb = AddInHost.Open("plain-start.json", Plain("Sheet1", new object[] { "a", 1 }));

            // Opening a workbook that is not a report registers no report, leaves its sheet
            // unprotected and hides the tab.
            Assert.Null(AddInHost.AddIn.GetReport(wb.Name));
            Assert.False(wb.Worksheets[0].ProtectContents);
            Assert.False(TabVisible);
        }

        [Fact]
        public void StartedReportIsRegisteredAndShowsTheTabWhenActivated()
        {
            var wb = StartReport("start-report.json");
            // Opening a plain workbook after the report hides the tab; activating the report
            // workbook shows it again and makes it the current report with both rows.
            AddInHost.Open("other.json", Plain("Sheet1", new object[] { "a" }));
            Assert.False(TabVisible);

            AddInHost.Excel.Activate(wb);

            Assert.True(TabVisible);
            var table = AddInHost.AddIn.CurrentReport.GetDataTable();
            Assert.Equal(new[] { "id1", "id2" }, table.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["ID"]));
        }

        [Fact]
        public void WriteToTextFileWritesTheNonEmptyCellsOfTheRightClickedRange()
        {
            var wb = AddInHost.Open("cells.json", Plain("Sheet1", new object[] { "a", null }, new object[] { 2.5, "b" }));
            string home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var before = new HashSet<string>(Directory.GetFiles(home, "*.txt"));

            // The cells hold "a", null, 2.5 and "b"; the null is skipped and the rest are written
            // one per line in row order, to a new .txt file in the Personal folder.
            AddInHost.Excel.RightClick(wb.Worksheets[0].UsedRange);
            AddInHost.Excel.ClickCellMenu("Write to a Text File");

            // The new file is found as the one .txt file that was not there before, and it is
            // deleted afterwards.
            string written = Directory.GetFiles(home, "*.txt").Single(f => !before.Contains(f));
            Assert.Equal(new[] { "a", "2.5", "b" }, File.ReadAllLines(written));
            File.Delete(written);
        }

        [Fact]
        public void ClosingAWorkbookDropsItsPaneEntry()
        {
            var wb = AddInHost.Open("pane.json", Plain("Sheet1", new object[] { "a" }));
            AddInHost.Open("next.json", Plain("Sheet1", new object[] { "b" }));
            // The private paneDict is reached by reflection, and entries keyed by the hash of the
            // workbook name plus a pane suffix are put in by hand; after the close, neither the
            // keys nor the panes remain.
            var panes = (Dictionary<int, Microsoft.Office.Tools.CustomTaskPane>)typeof(ExDEGAAddIn)
                .GetField("paneDict", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(AddInHost.AddIn);
            int key = (wb.Name + "|GoToolPane").GetHashCode();
            int analysisKey = (wb.Name + "|GoAnalysisPane").GetHashCode();
            panes[key] = AddInHost.AddIn.CustomTaskPanes.Add(new System.Windows.Forms.UserControl(), " ", null);
            panes[analysisKey] = AddInHost.AddIn.CustomTaskPanes.Add(new System.Windows.Forms.UserControl(), " ", null);
            var added = new[] { panes[key], panes[analysisKey] };

            AddInHost.Excel.Activate(wb);
            AddInHost.Excel.CloseWorkbook(wb);

            Assert.False(panes.ContainsKey(key));
            Assert.False(panes.ContainsKey(analysisKey));
            Assert.Empty(AddInHost.AddIn.CustomTaskPanes.Intersect(added));
        }

        [Fact]
        public void DataSheetActsOnTheReportOfItsOwnWorkbook()
        {
            var first = StartReport("data-first.json", Plain("data", new object[] { "a" }));
            var table = AddInHost.AddIn.GetReport(first.Name).GetDataTable();
            StartReport("data-second.json", Plain("data", new object[] { "a" }));
            var notStarted = AddInHost.Open("data-not-started.json", AddInHost.Report("4.0", Samples,
                new object[] { "id1", "ASV1", "Firmicutes", 0.5, 3 }), Plain("data", new object[] { "a" }));

            // Activating the first workbook's data sheet makes its info the open one again and
            // keeps the same table object rather than reading it anew.
            AddInHost.Excel.ActivateSheet(first.Worksheets[1]);

            Assert.Same(first, AddInHost.AddIn.OpenReportInfo.Workbook);
            Assert.Same(table, AddInHost.AddIn.GetReport(first.Name).GetDataTable());

            // Only log text written after this point is checked, so earlier entries cannot affect
            // the result.
            int logged = AddInHost.Log.ToString().Length;
            // This workbook is a report that was never started; activating its data sheet must not
            // log a NullReferenceException.
            AddInHost.Excel.ActivateSheet(notStarted.Worksheets[1]);

            Assert.DoesNotContain("NullReferenceException", AddInHost.Log.ToString().Substring(logged));
        }

        [Fact]
        public void SavingABookThatIsNotActiveWritesItsOwnReport()
        {
            var wb = StartReport("save-first.json");
            var report = AddInHost.AddIn.GetReport(wb.Name);
            StartReport("save-second.json");
            // The first workbook's table is edited after the second report has started, and saving
            // the first still writes its own table.
            report.table.Rows[0]["S1_RA"] = 0.9;

            wb.Save();

            var saved = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(wb.FullName));
            Assert.Equal("[0.9,0.2]", (string)saved["Sheets"][0]["CustomProperties"]["S1_RA"]);
        }

        [Fact]
        public void ChangeToTheReportSheetIsUndone()
        {
            var wb = StartReport("change.json");
            // Row 3, column 2 is ASV1's #ASV cell, the first data row under the two header rows.
            var cell = wb.Worksheets[0].Cells[3, 2];

            // The edit is reverted to ASV1, one message box is shown, and events are enabled again
            // afterwards.
            var shown = AddInHost.ClosingMessageBoxes(() => AddInHost.Excel.Edit(cell, "changed"));

            Assert.Equal("ASV1", cell.Value2);
            Assert.Single(shown);
            Assert.True(AddInHost.Excel.EnableEvents);
        }
    }
}
