/*
 * Drives the analysis page's view models against reports built in memory and checks the outcome
 * either in the rows left visible on the sheet or in the view model's data. Each test builds the
 * four-row, two-sample sheet, sometimes edits it or adds columns with AddColumn, then opens it so
 * the view models act on it as the current report. Setting properties such as RelativeAbundance or
 * IsSelected is enough to filter the sheet, so the order of those assignments matters.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using ExcelAddIn1.ViewModel;
using Newtonsoft.Json;
using Xunit;

namespace ExcelAddIn1.Tests
{
    /// <summary>
    /// The analysis page's view models and the gene graph window, on the add-in's current report.
    /// </summary>
    public class ViewModelTests
    {
        private static readonly string[] Samples = { "S1", "S2" };

        /// <summary>Rows: ID, ASV, Phylum_Taxon, S1_RA, S1_FC, S2_RA, S2_FC.</summary>
        private static AddInHost.Sheet Sheet()
        {
            return AddInHost.Report("4.0", Samples,
                new object[] { "id1", "ASV1", "Firmicutes", 0.25, 3, 0.1, 2 },
                new object[] { "id2", "ASV2", "Firmicutes", 0.15, 1, 0.3, 4 },
                new object[] { "id3", "ASV3", "Bacteroidetes", 0.1, 2, 0.4, 1 },
                new object[] { "id4", "ASV4", "Proteobacteria", 0.5, 4, 0.2, 3 });
        }

        /// <summary>Adds a column to the sheet and to the report data in its properties.</summary>
        private static void AddColumn(AddInHost.Sheet sheet, string header, params object[] values)
        {
            // Cells[0] and Cells[1] are the two rows above the data: the first gets an empty cell
            // and the second gets the header, so every row stays the same width.
            sheet.Cells[0].Add(null);
            sheet.Cells[1].Add(header);
            for (int i = 0; i < values.Length; i++)
                sheet.Cells[i + 2].Add(values[i]);
            // DataHeaders holds the report's column names as a JSON list. The new name is appended
            // to it, and the column's values are stored as a JSON array under that name, so the
            // report data matches the sheet.
            var headers = JsonConvert.DeserializeObject<List<string>>(sheet.CustomProperties["DataHeaders"]);
            headers.Add(header);
            sheet.CustomProperties["DataHeaders"] = JsonConvert.SerializeObject(headers);
            sheet.CustomProperties[header] = JsonConvert.SerializeObject(values);
        }

        private static string[] VisibleIds(BaseReport_meta report)
        {
            var ids = new List<string>();
            for (int row = 3; row <= report.Sheet.UsedRange.Rows.Count; row++)
                if (!report.Sheet.IsRowHidden(row))
                    ids.Add((string)report.Sheet.Cells[row, 1].Value2);
            return ids.ToArray();
        }

        [Fact]
        public void DataFilterSumsTaxaOfTheSelectedCompareThenFiltersRowsByRelativeAbundance()
        {
            var sheet = Sheet();
            // The sheet heads the rank's column with the rank's name (FilterWithTaxon finds it
            // there); the report data calls it Phylum_Taxon.
            sheet.Cells[1][2] = "Phylum";
            var report = AddInHost.OpenReport("vm-datafilter.json", sheet);
            var vm = new DataFilterViewModel();

            vm.TaxoName = "Phylum";
            vm.RelativeAbundance = 30;
            vm.CompareItems[0].IsSelected = true;
            // The expected rows match S1's values: Firmicutes sums to 0.25 + 0.15 = 0.40 and
            // Proteobacteria has 0.5, both at least 30%, while Bacteroidetes has only 0.1, so only
            // id3 is hidden.
            Assert.Equal(new[] { "id1", "id2", "id4" }, VisibleIds(report));

            vm.RelativeAbundance = 20;
            // At 20% the rows kept are those whose own S1 value reaches 0.2: id1 (0.25) and id4
            // (0.5). id2 (0.15) is hidden even though its phylum summed to 0.40.
            Assert.Equal(new[] { "id1", "id4" }, VisibleIds(report));

            vm.CompareItems[0].IsSelected = false;
            // With no compare selected, no filter applies and every row shows again.
            Assert.Equal(new[] { "id1", "id2", "id3", "id4" }, VisibleIds(report));
        }

        [Fact]
        public void DataFiltersKeepsRowsPassingBothSidesOfTheGroupCompare()
        {
            var sheet = Sheet();
            sheet.CustomProperties["GeneGroupCompareList"] = "[\"A/B\"]";
            AddColumn(sheet, "A_AVRA", 0.2, 0.05, 0.3, 0.4);
            AddColumn(sheet, "B_AVRA", 0.3, 0.3, 0.02, 0.4);
            AddColumn(sheet, "A/B_W", 5.0, 5.0, 5.0, 0.0);
            var report = AddInHost.OpenReport("vm-datafilters.json", sheet);
            var vm = new DataFiltersViewModel();

            vm.RelativeAbundance = 10;
            vm.CompareGroupItems[0].IsSelected = true;

            // At 10%, id2 fails on A (0.05) and id3 fails on B (0.02). id4 passes both sides with
            // 0.4 but has 0.0 in A/B_W, unlike the 5.0 of the other rows, and it is hidden as
            // well.
            Assert.Equal(new[] { "id1" }, VisibleIds(report));
        }

        [Fact]
        public void GeneCategoryPlotGivesEachTaxonItsShareOfTheSelectedCompare()
        {
            var sheet = Sheet();
            sheet.Cells[1][2] = "Phylum";
            // Both Firmicutes rows count 2 in S2.
            sheet.Cells[3][6] = 2;
            sheet.CustomProperties["S2_FC"] = "[2, 2, 1, 3]";
            var report = AddInHost.OpenReport("vm-category.json", sheet);
            var filter = new DataFilterViewModel();
            filter.TaxoName = "Phylum";
            filter.CompareItems[0].IsSelected = true;

            var vm = new GeneCategoryPlotViewModel();
            vm.Update("Phylum", false);

            Assert.Equal(new[] { "Firmicutes", "Bacteroidetes", "Proteobacteria" }, vm.Data.Select(m => m.Category));
            // S1_FC is 3, 1, 2, 4, totalling 10. Firmicutes gets (3 + 1) / 10 = 0.4, Bacteroidetes
            // 2 / 10 = 0.2 and Proteobacteria 4 / 10 = 0.4, with categories in the order of their
            // first row.
            Assert.Equal(new[] { 0.4m, 0.2m, 0.4m }, vm.Data.Select(m => m.Percent));

            // Each compare's slices are shares of that compare's own total.
            report.UserInfo.FilterSamples.Add("S2");
            vm.Update("Phylum", false);
            // S2's slices follow S1's: the total is 2 + 2 + 1 + 3 = 8, so Firmicutes gets 4 / 8 =
            // 0.5, Bacteroidetes 1 / 8 = 0.125 and Proteobacteria 3 / 8 = 0.375.
            Assert.Equal(new[] { 0.4m, 0.2m, 0.4m, 0.5m, 0.125m, 0.375m }, vm.Data.Select(m => m.Percent));
        }

        [Fact]
        public void BarProtoRefusingATableWithAnAsvColumnClosesWhenShown()
        {
            var table = new System.Data.DataTable();
            table.Columns.Add("ASV");
            BarProto page = null;

            // The constructor must raise exactly one message box, which the helper collects and
            // closes; the page disposes itself only once Show runs.
            var shown = AddInHost.ClosingMessageBoxes(() => page = new BarProto(table));
            page.Show();

            Assert.Single(shown);
            Assert.True(page.IsDisposed);
        }

        [Fact]
        public void GenePatternSearchKeepsRowsFollowingTheConditions()
        {
            var sheet = Sheet();
            AddColumn(sheet, "S1_Avg_NRC_Log2", 1.0, 3.0, 2.0, 5.0);
            AddColumn(sheet, "S2_Avg_NRC_Log2", 2.0, 1.0, 2.0, 6.0);
            var report = AddInHost.OpenReport("vm-pattern.json", sheet);
            // The constructor's AddCondition names System.Windows.MessageBox, which Mono cannot
            // load; the two conditions are set as AddCondition sets them, the first one with "<".
            var vm = (GenePatternViewModel)FormatterServices.GetUninitializedObject(typeof(GenePatternViewModel));
            vm.Conditions = new ObservableCollection<GenePatternViewModel.ConditionModel>
            {
                new GenePatternViewModel.ConditionModel { SampleName = "S1", Pattern = "<" },
                new GenePatternViewModel.ConditionModel { SampleName = "S2", Pattern = "=" },
            };

            vm.PatternSearch();

            // The rows kept have S1 below S2 in the Avg_NRC_Log2 columns: id1 (1 < 2) and id4 (5 <
            // 6). id2 (3 > 1) and id3 (2 = 2) are hidden.
            Assert.Equal(new[] { "id1", "id4" }, VisibleIds(report));
        }
    }
}
