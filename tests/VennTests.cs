/*
 * Checks the Version3 Venn diagram model and region filtering on a report with one gene for each
 * region of up to four samples. OpenReport builds the rows, opens the report and filters it to
 * Firmicutes. Each test then runs Make over the first two, three or four samples and compares
 * every region's genes with the keys that project onto it. The last test filters the sheet by a
 * region's genes and reads back which rows stay visible.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace ExcelAddIn1.Tests
{
    public class VennTests
    {
        private static readonly string[] Samples = { "S1", "S2", "S3", "S4" };

        // One gene per region of the four samples, named after it ("gABD" is abundant in S1, S2
        // and S4), one abundant nowhere and one of another phylum that the phylum filter drops.
        private static readonly string[] Keys = { "A", "B", "C", "D", "AB", "AC", "AD", "BC", "BD", "CD", "ABC", "ABD", "ACD", "BCD", "ABCD" };

        private static BaseReport_meta OpenReport()
        {
            MonoDataView.Patch();
            var rows = Keys.Select(k => Row("g" + k, "Firmicutes", k)).ToList();
            rows.Add(Row("gNone", "Firmicutes", ""));
            rows.Add(Row("gOther", "Proteobacteria", "ABCD"));
            var report = AddInHost.OpenReport("venn.json", AddInHost.Report("4.0", Samples, rows.ToArray()));
            // The filter removes gOther, so even though it is abundant in all four samples it must
            // appear in no region.
            report.Filter("[Phylum_Taxon] = 'Firmicutes'");
            return report;
        }

        private static object[] Row(string id, string phylum, string abundantIn)
        {
            var row = new List<object> { id, "ASV", phylum };
            for (int i = 0; i < Samples.Length; i++)
            {
                // Each sample adds two columns: 0.5 if the gene's key holds that sample's letter
                // and 0.001 otherwise, then 1.0. For "BD" the values are 0.001, 1, 0.5, 1, 0.001,
                // 1, 0.5, 1. With the 0.005 threshold, only the 0.5 entries count as abundant.
                row.Add(abundantIn.Contains((char)('A' + i)) ? 0.5 : 0.001);
                row.Add(1.0);
            }
            return row.ToArray();
        }

        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        public void Version3ModelPutsEachAbundantGeneInTheRegionOfItsSamples(int count)
        {
            // No gene group selected (GeneGroupList empty); threshold 0.005, as the window passes
            // for "0.5".
            var report = OpenReport();
            var table = report.table;
            var model = new Models.Version3.VennDiagramModel();

            model.Make(report, Samples.Take(count).ToArray(), false, 0, 0, 0.005f);

            Assert.Equal(Samples.Take(count), model.SampleNames);
            // Make must leave the report's table object in place rather than replace it.
            Assert.Same(table, report.table);
            string letters = "ABCD".Substring(0, count);
            foreach (string region in Keys.Where(k => k.All(letters.Contains)))
            {
                // A gene belongs to a region when its key, reduced to the selected letters, equals
                // the region. With two samples ("AB"), region "A" expects gA, gAC, gAD and gACD.
                var expected = Keys.Where(k => new string(k.Where(letters.Contains).ToArray()) == region).Select(k => "g" + k);
                Assert.Equal(expected.OrderBy(g => g), model.GetUpGenes(region).OrderBy(g => g));
                Assert.Equal(expected.Count(), model.GetUpCount(region));
                // Every sample column is abundant or not, with nothing else set, so no gene may
                // count as down or contra.
                Assert.Equal(0, model.GetDnCount(region) + model.GetContraCount(region));
            }
            // An empty region name must return every gene abundant in at least one selected
            // sample, which excludes gNone and the filtered-out gOther.
            Assert.Equal(Keys.Where(k => k.Any(letters.Contains)).Select(k => "g" + k).OrderBy(g => g), model.GetAllGenes("").OrderBy(g => g));
        }

        [Fact]
        public void RegionFilterShowsExactlyThatRegionsGenes()
        {
            var report = OpenReport();
            var model = new Models.Version3.VennDiagramModel();
            model.Make(report, new[] { "S1", "S2" }, false, 0, 0, 0.005f);

            // The filter goes through the add-in's current report, which is expected to be the
            // report OpenReport just opened; the visible rows then come back in sheet order.
            Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(model.GetAllGenes("AB").ToArray(), true);

            Assert.Equal(new[] { "gAB", "gABC", "gABD", "gABCD" }, VisibleIds(report));
        }

        private static IEnumerable<string> VisibleIds(BaseReport_meta report)
        {
            var sheet = report.Sheet;
            int last = sheet.UsedRange.Rows.Count;
            // Data starts on sheet row 3 and runs to the last used row, giving last - 2 rows;
            // column 1 holds the gene ID.
            return Enumerable.Range(3, last - 2).Where(r => !sheet.IsRowHidden(r)).Select(r => (string)sheet.Cells[r, 1].Value2);
        }
    }
}
