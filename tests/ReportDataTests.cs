/*
 * Builds a four-row metagenome report in the test host and checks the report class on it. The
 * tests cover reading its table and properties back from the sheet; filtering rows by sample and
 * feature type, by expression, by taxon sum and by key; reading keys and values; the gene graph
 * model; saving; updating an older layout; and the error paths. Open is the start of most tests,
 * and Shown turns the sheet's visible rows into the comma-joined ID string that nearly every
 * assertion compares.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ExcelAddIn1.Reports.Version3;
using Newtonsoft.Json;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddIn1.Tests
{
    public class ReportDataTests
    {
        // The report table's columns. The sheet's header row (row 2) names "#ASV" "ASV" and a rank
        // column by the rank alone ("Phylum"), as GetGeneSymbolPos and FilterWithTaxon find them.
        private static readonly string[] Columns = { "ID", "#ASV", "Phylum_Taxon", "S1_RA", "S1_FC", "S1_Avg_NRC_Log2",
            "S2_RA", "S2_FC", "S2_Avg_NRC_Log2", "A_AVRA", "B_AVRA", "All_W", "A/B_W" };

        /// <summary>
        /// These follow the Columns above, and the tests below trace their numbers: for example,
        /// S1_FC runs 3, 0.25, 0, 1 and All_W runs 2, 0.5, 3, 4 down the four rows.
        /// </summary>
        private static readonly object[][] Rows =
        {
            new object[] { "id1", "ASV1", "Firmicutes", 0.4, 3, 1.5, 0.1, 1, 2.5, 0.6, 0.2, 2, 1 },
            new object[] { "id2", "ASV2", "Firmicutes", 0.2, 0.25, 0.5, 0.3, 2, 1, 0.6, 0.7, 0.5, 2 },
            new object[] { "id3", "ASV3", "Bacteroidota", 0.3, 0, 1, 0.5, 0.5, 1, 0.7, 0.8, 3, 3 },
            new object[] { "id4", "ASV4", "Proteobacteria", 0.1, 1, 2, 0.1, 4, 3, 0.1, 0.1, 4, 0 },
        };

        /// <summary>Opens a report workbook of <see cref="Rows"/> and registers its read report.</summary>
        internal static MetaGenome Open()
        {
            // Each column name maps to the header that row 2 shows, so "#ASV" becomes "ASV" and
            // "Phylum_Taxon" becomes "Phylum"; the sheet is version 4.0 with samples S1 and S2.
            var sheet = AddInHost.Report("4.0", new[] { "S1", "S2" }, Columns,
                Columns.Select(c => c == "#ASV" ? "ASV" : c.Replace("_Taxon", "")).ToArray(), Rows);
            // This JSON list is what CompareGroups reads back as All and A/B in the first test.
            sheet.CustomProperties["GeneGroupCompareList"] = "[\"All\",\"A/B\"]";
            // The cast holds because the factory builds a MetaGenome for version 4.0, as
            // FactoryBuildsMetaGenomeOnlyForVersion4 checks.
            return (MetaGenome)AddInHost.OpenReport("metagenome.json", sheet);
        }

        /// <summary>The IDs of the data rows the sheet shows.</summary>
        internal static string Shown(BaseReport_meta report)
        {
            var ids = new List<string>();
            // Rows 1 and 2 are headers, so data starts at row 3 and column 1 holds the ID; a
            // report with every row hidden gives an empty string.
            for (int row = 3; row <= report.Sheet.UsedRange.Rows.Count; row++)
                if (!report.Sheet.IsRowHidden(row))
                    ids.Add((string)((Excel.Range)report.Sheet.Cells[row, 1]).Value2);
            return string.Join(",", ids);
        }

        [Fact]
        public void ReportDataIsReadFromTheSheetProperties()
        {
            var report = Open();
            var table = report.GetDataTable();

            Assert.True(report.IsOpenSuccessed);
            Assert.Equal(Columns, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // ID reads as text and S1_FC as a number, so the table is typed rather than all
            // strings.
            Assert.Equal(typeof(string), table.Columns["ID"].DataType);
            Assert.Equal(typeof(double), table.Columns["S1_FC"].DataType);
            Assert.Equal(4, table.Rows.Count);
            Assert.Equal(new[] { "S1", "S2" }, report.Compares);
            // No gene groups are read even though compare groups are; the error-path test sets
            // geneGroupList by hand to see it change the expressions.
            Assert.Empty(report.geneGroupList);
            Assert.Equal(new[] { "All", "A/B" }, report.CompareGroups);
        }

        [Fact]
        public void SelectedSampleFiltersRowsByFeatureCount()
        {
            var report = Open();
            var shown = new List<string>();
            // ClosingMessageBoxes runs the steps and returns the texts of the message boxes shown
            // meanwhile, so the empty result at the end means none appeared.
            var boxes = AddInHost.ClosingMessageBoxes(() =>
            {
                report.SelectSample("S1");
                // S1_FC is 3, 0.25, 0, 1 down the rows: id1 shows under Up, id2 under Dn and both
                // under Both, while id3 with 0 and id4 with 1 show under none.
                foreach (var type in new[] { FeatureType.Up, FeatureType.Dn, FeatureType.Both })
                {
                    report.Update(type);
                    shown.Add(Shown(report));
                }
                // After S2 is selected the down filter shows no row; clearing all samples then
                // lets the up filter show all four.
                report.SelectSample("S2");
                report.Update(FeatureType.Dn);
                shown.Add(Shown(report));
                report.RemoveSelectAllSample();
                report.Update(FeatureType.Up);
                shown.Add(Shown(report));
            });

            Assert.Empty(boxes);
            Assert.Equal(new[] { "id1", "id2", "id1,id2", "", "id1,id2,id3,id4" }, shown);
        }

        [Fact]
        public void ExpressionAndTaxonSumFiltersShowTheirRows()
        {
            var report = Open();

            // S1_RA is 0.4, 0.2, 0.3, 0.1, so id1 and id3 pass; FindIDS holds the same two IDs and
            // is sorted here before the compare.
            report.Filter("[S1_RA] >= 0.3");
            Assert.Equal("id1,id3", Shown(report));
            Assert.Equal(new[] { "id1", "id3" }, report.UserInfo.FindIDS.OrderBy(id => id));

            // With a rank and target columns, the expression tests each phylum's sums. Firmicutes
            // has 0.6 and 0.4, Bacteroidota 0.3 and 0.5, and Proteobacteria 0.1 and 0.1, so only
            // Firmicutes passes and both of its rows show.
            report.Filter("([S1_RA] >= 0.5) AND ([S2_RA] >= 0.4)", "Phylum", new List<string> { "S1_RA", "S2_RA" });
            Assert.Equal("id1,id2", Shown(report));
            Assert.Equal(new[] { "Firmicutes" }, report.UserInfo.FindTaxon);
            report.Filter("([S1_RA] >= 0) AND ([S2_RA] >= 0)", "Phylum", new List<string> { "S1_RA", "S2_RA" });
            Assert.Equal("id1,id2,id3,id4", Shown(report));

            // Only Bacteroidota's S2 sum of 0.5 reaches 0.45; Firmicutes has 0.4 and
            // Proteobacteria 0.1, so id3 alone shows.
            report.FilterClear("([S2_RA] >= 0.45)", "Phylum", new List<string> { "S2_RA" });
            Assert.Equal("id3", Shown(report));

            // An empty expression with no targets shows every row again.
            report.FilterClear("", "Phylum", new List<string>());
            Assert.Equal("id1,id2,id3,id4", Shown(report));

            // No S1_RA exceeds 1, so no row shows, and FindIDS is emptied rather than keeping the
            // IDs of the earlier filter.
            report.Filter("[S1_RA] > 1");
            Assert.Equal("", Shown(report));
            Assert.Empty(report.UserInfo.FindIDS);

            // Two genes of one taxon with the same values: each counts toward the taxon's sums.
            report.table.Rows[1]["S1_RA"] = 0.4;
            report.table.Rows[1]["S2_RA"] = 0.1;
            var targets = new List<string> { "S1_RA", "S2_RA" };
            // id2 now has the same values as id1, so Firmicutes sums to 0.8 and 0.2 and passes at
            // exactly the bounds; counting the two rows once would give 0.4 and 0.1 and fail.
            report.Filter("([S1_RA] >= 0.8) AND ([S2_RA] >= 0.2)", "Phylum", targets);
            Assert.Equal("id1,id2", Shown(report));
            report.FilterClear("", "Phylum", new List<string>());
            // After the empty clear, the same filter run through FilterClear gives the same two
            // rows.
            report.FilterClear("([S1_RA] >= 0.8) AND ([S2_RA] >= 0.2)", "Phylum", targets);
            Assert.Equal("id1,id2", Shown(report));
        }

        [Fact]
        public void KeyAndValueReadsFollowTheSheetAndTable()
        {
            var report = Open();
            // Only id2 and id4 stay shown, and GetKeyData reads those by default; passing false
            // gives every ID.
            report.FilterWithKey(new[] { "id2", "id4" });

            Assert.Equal(new[] { "id2", "id4" }, report.GetKeyData());
            Assert.Equal(new[] { "id1", "id2", "id3", "id4" }, report.GetKeyData(false));
            // Typed reads by sheet and header name return every row in table order, hidden rows
            // too.
            Assert.Equal(new[] { 3f, 0.25f, 0f, 1f }, report.GetKeyData<float>("Report", "S1_FC"));
            Assert.Equal(new[] { "Firmicutes", "Firmicutes", "Bacteroidota", "Proteobacteria" }, report.GetKeyData<string>("Report", "Phylum"));
            // Values are looked up by gene symbol: ASV2's S1_FC is 0.25 and ASV4's S2_Avg_NRC_Log2
            // is 3.
            Assert.Equal(0.25f, report.GetFoldchangeData("S1_FC", "ASV2"));
            Assert.Equal(3f, report.GetNormalizedRCSingleData("S2_Avg_NRC_Log2", "ASV4"));
            // The ID lookup ignores case, so ID3 finds id3. The symbol lookup ignores case too and
            // returns IDs in row order rather than the order asked, so asv4 before ASV2 still
            // yields id2, id4.
            Assert.Equal("ASV3", report.GetGeneSymbolWithID("ID3"));
            Assert.Equal(new[] { "id2", "id4" }, report.GetIDListWithGeneSymbol(new List<string> { "asv4", "ASV2" }));
        }

        [Fact]
        public void GeneGraphModelTakesFoldchangesAndExpressionsOfTheReport()
        {
            // For each added ID the model keeps the symbol, the S1 and S2 fold changes joined by a
            // comma, and sample|Avg_NRC_Log2 pairs; id2 gives "0.25,2" and "S1|0.5,S2|1".
            var model = new Code.BaseGeneGraphModel(Open());
            model.AddGene("id2");
            model.AddGene("id4");

            Assert.Equal(new[] { "ASV2", "ASV4" }, model.geneSymbols);
            Assert.Equal(new[] { "0.25,2", "1,4" }, model.foldchangeInfos);
            Assert.Equal(new[] { "S1|0.5,S2|1", "S1|2,S2|3" }, model.expressionInfos);
            Assert.Equal(new[] { "S1", "S2" }, model.Samples);
        }

        [Fact]
        public void SavingShowsAllRowsProtectsAndWritesTheTableBack()
        {
            var report = Open();
            report.FilterWithKey(new[] { "id1" });
            // OnBeforeSave undoes the key filter, showing all four rows, and protects the sheet.
            report.OnBeforeSave();
            Assert.Equal("id1,id2,id3,id4", Shown(report));
            Assert.True(report.Sheet.ProtectContents);
            // A fresh ReportInfo over the same workbook rebuilds a table with equal column names,
            // types and values, so the table survives its trip through the sheet properties.
            var info = new ReportInfo(report.Info.Workbook);
            info.IsLORDALOR();
            var again = new MetaGenome(info).GenerateReportData();
            Assert.Equal(report.table.Columns.Cast<DataColumn>().Select(c => c.ColumnName + c.DataType), again.Columns.Cast<DataColumn>().Select(c => c.ColumnName + c.DataType));
            Assert.Equal(report.table.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray), again.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray));

            // The host's save runs the add-in's WorkbookBeforeSave / WorkbookAfterSave handlers.
            report.table.Rows[0]["S1_RA"] = 0.9;
            // The table edit, the sample and the key filter are all in place before the host's
            // save runs.
            report.SelectSample("S1");
            report.FilterWithKey(new[] { "id4" });
            report.Info.Workbook.Save();
            // After the save the sheet is unprotected and shows id1 and id2, not the id4 chosen by
            // key.
            Assert.Equal("id1,id2", Shown(report));
            Assert.False(report.Sheet.ProtectContents);
            // The workbook file is JSON in this host, and the edited 0.9 of id1 appears in the
            // saved S1_RA property.
            var saved = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(report.Info.Workbook.FullName));
            Assert.Equal("[0.9,0.2,0.3,0.1]", (string)saved["Sheets"][0]["CustomProperties"]["S1_RA"]);

            // Save shows exactly one message box, with this text.
            Assert.Equal(new[] { "레포트가 저장 되었습니다." }, AddInHost.ClosingMessageBoxes(() => report.Save()));
        }

        [Fact]
        public void OldLayoutIsUpdatedAndOtherLayoutsRefused()
        {
            var sheet = new AddInHost.Sheet { Name = "Report" };
            // Row 1 groups the columns and row 2 names the sample under each group; the GO term
            // column marks ASV1 with O.
            sheet.Cells.Add(new List<object> { null, "Taxonomy", "Relative Aboundance", null, "Feature Count", null, "CLR", "eff_size", "Ancom", null });
            sheet.Cells.Add(new List<object> { "#ASV", "Phylum", "S1", "S2", "S1", "S2", "S1", "S1", "S1", "GO:1" });
            sheet.Cells.Add(new List<object> { "ASV1", "Firmicutes", 0.4, 0.1, 3, 1, 1, 1, 1, "O" });
            sheet.Cells.Add(new List<object> { "ASV2", "Firmicutes", 0.2, 0.3, 2, 4, 1, 1, 1, null });
            sheet.CustomProperties["Company"] = "lordalor";
            sheet.CustomProperties["SheetID"] = "Report";
            sheet.CustomProperties["Samples"] = "S1,S2";
            // A QuickGo sheet lists GO:1; after the update the sheet is gone and its term is in
            // GoList.
            var go = new AddInHost.Sheet { Name = "QuickGo" };
            go.Cells.Add(new List<object> { "Name" });
            go.Cells.Add(new List<object> { "GO:1" });
            go.CustomProperties["SheetID"] = "QuickGo";
            var wb = AddInHost.Open("old.json", sheet, go);
            var info = new ReportInfo(wb);
            info.IsLORDALOR();
            bool made = false;

            // Make returns whether the update succeeded, and on success it shows no message box.
            Assert.Empty(AddInHost.ClosingMessageBoxes(() => made = new MetaGenomUpdater(new MetaGenome(info)).Make()));
            Assert.True(made);
            Assert.Equal(new[] { "Report" }, wb.Worksheets.Select(s => s.Name));
            // The update writes Version 2.0 and JSON lists of samples and GO terms, and it removes
            // the old Samples property.
            Assert.Equal("2.0", info.Version);
            Assert.Equal("[\"S1\",\"S2\"]", info.SampleList);
            Assert.Equal("[\"GO:1\"]", info.GoList);
            Assert.Null(ExcelUtils.GetProperties(info.Worksheet, "Samples"));
            var table = JsonConvert.DeserializeObject<DataTable>(info.JSONDataTable);
            Assert.Equal(new[] { "ASV1", "ASV2" }, table.Rows.Cast<DataRow>().Select(r => r["#ASV"]));
            // The null GO cell of ASV2 becomes an empty string in the table.
            Assert.Equal(new[] { "O", "" }, table.Rows.Cast<DataRow>().Select(r => r["GO:1"]));
            Assert.Contains("S2_NRC_Log2", info.JSONDataTable);
            // Fold change from the Feature Count columns, normalized counts from the Relative Aboundance ones.
            Assert.Equal(new[] { 3.0, 1.0, 2.0, 4.0 }, table.Rows.Cast<DataRow>().SelectMany(r => new[] { r["S1_FC"], r["S2_FC"] }).Select(System.Convert.ToDouble));
            Assert.Equal(new[] { 0.4, 0.1, 0.2, 0.3 }, table.Rows.Cast<DataRow>().SelectMany(r => new[] { r["S1_NRC_Log2"], r["S2_NRC_Log2"] }).Select(v => System.Math.Round(System.Convert.ToDouble(v), 6)));

            // A zero feature count fails the table: nothing is written and Make says so.
            sheet.Cells[2][4] = 0;
            // The changed cell is ASV1's S1 Feature Count, index 4 of the third row list; the
            // sheet then goes into a new workbook.
            var zero = new ReportInfo(AddInHost.Open("zero.json", sheet));
            zero.IsLORDALOR();
            // Exactly one message box appears, and Make returns false.
            Assert.Single(AddInHost.ClosingMessageBoxes(() => made = new MetaGenomUpdater(new MetaGenome(zero)).Make()));
            Assert.False(made);
            Assert.Equal("", zero.Version);
            Assert.Null(zero.JSONDataTable);

            // A report already at version 4.0 is not updated: Make returns false and the current
            // report stays at 4.0.
            Assert.False(new MetaGenomUpdater(Open()).Make());
            Assert.Equal("4.0", Globals.ExDEGAAddIn.CurrentReport.Info.Version);
        }

        [Fact]
        public void ErrorPathsOfReadingFilteringAndExpressions()
        {
            var report = Open();
            var info = new ReportInfo(report.Info.Workbook);
            info.IsLORDALOR();
            ExcelUtils.SetProperties(info.Worksheet, "ReportType", "RNA");
            // A ReportType of RNA makes the factory throw an ArgumentException or a subclass of
            // it; with the property deleted, it throws ArgumentNullException.
            Assert.ThrowsAny<System.ArgumentException>(() => ReportFactory.Create(info));
            ExcelUtils.DelProperties(info.Worksheet, "ReportType");
            Assert.Throws<System.ArgumentNullException>(() => ReportFactory.Create(info));

            report.FilterWithKey(new[] { "id2" });
            // An empty key list leaves the earlier key filter in place, so id2 is still the only
            // row shown.
            report.FilterWithKey(new string[0]);
            Assert.Equal("id2", Shown(report));
            // FilterNoData leaves no shown key to read.
            report.FilterNoData();
            Assert.Empty(report.GetKeyData());

            // All_W is 2, 0.5, 3, 4, so only id2 falls below the bound of 1; with no gene groups,
            // the Dn filter keeps the same three rows.
            report.Filter(report.GetSignificantExpressions("All", 0.5f, 1, FeatureType.Both));
            Assert.Equal("id1,id3,id4", Shown(report));
            report.Filter(report.GetSignificantExpressions("All", 0.5f, 1, FeatureType.Dn));
            Assert.Equal("id1,id3,id4", Shown(report));
            // With groups A and B set, the down filter keeps only id3, where B_AVRA 0.8 exceeds
            // A_AVRA 0.7 and All_W is 3; id2 also has B above A, but its All_W is 0.5.
            report.geneGroupList = new List<string> { "A", "B" };
            report.Filter(report.GetSignificantExpressions("All", 0.5f, 1, FeatureType.Dn));
            Assert.Equal("id3", Shown(report));
            // A/B_W is 1, 2, 3, 0, so with 2 as the bound id2 and id3 show.
            report.Filter(report.GetSignificantExpressions("A/B", 0.5f, 2, FeatureType.Both));
            Assert.Equal("id2,id3", Shown(report));
            // After the rename, the group name with spaces finds the A / B_W column, and the Dn
            // filter keeps the same two rows, both with B_AVRA above A_AVRA.
            report.table.Columns["A/B_W"].ColumnName = "A / B_W";
            report.Filter(report.GetSignificantExpressions("A / B", 0.5f, 2, FeatureType.Dn));
            Assert.Equal("id2,id3", Shown(report));

        }
    }
}
