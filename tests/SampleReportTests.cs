/*
 * Opens the sample report workbook that sits beside the test assembly and follows the add-in's
 * view models as they read it. It covers the gene symbol column, the ID and symbol lookups, the
 * taxon tables per rank, and how the data filter, pie and group filter view models filter the
 * report through their properties alone.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ExcelAddIn1.ViewModel;
using Xunit;

namespace ExcelAddIn1.Tests
{
    /// <summary>The example's sample report, read by the panes and windows as the add-in joins them.</summary>
    public class SampleReportTests
    {
        [Fact]
        public void SampleReportHoldsWhatThePanesAndWindowsRead()
        {
            // The property is read only for the effect of reading it; its value goes unused.
            var unused = AddInHost.AddIn;
            var report = AddInHost.OpenReport(AddInHost.Excel.OpenWorkbook(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "sample-report.json")));

            Assert.True(report.IsOpenSuccessed);
            Assert.Equal(2, report.GetGeneSymbolPos().Column);
            Assert.Equal("ASV2", report.GetGeneSymbolWithID("id2"));
            Assert.Equal(new[] { "id3" }, report.GetIDListWithGeneSymbol(new List<string> { "asv3" }));
            var ranks = new[] { "phylum", "class", "order", "family", "genus", "species" };
            // The ranks go in lower case; TaxonViewModel's table has 3 rows for phylum and 4 for
            // every lower rank in the sample.
            Assert.Equal(new[] { 3, 4, 4, 4, 4, 4 }, ranks.Select(r => new Control.GeneSelector.TaxonViewModel(r).GetDataTable(r).Rows.Count));

            var filter = new DataFilterViewModel();
            filter.TaxoName = "Phylum";
            filter.RelativeAbundance = 40;
            // Setting these view model properties is enough to filter the report: no method is
            // called before FindTaxon is checked.
            filter.CompareItems[0].IsSelected = true;
            Assert.Equal(new[] { "Firmicutes" }, report.UserInfo.FindTaxon);
            var pie = new GeneCategoryPlotViewModel();
            pie.Update("Phylum", false);
            Assert.Equal(60, pie.Data.Single().Count);

            var groups = new DataFiltersViewModel();
            groups.RelativeAbundance = 25;
            groups.CompareGroupItems[0].IsSelected = true;
            Assert.Equal(new[] { "id1", "id2" }, report.UserInfo.FindIDS.OrderBy(id => id));
        }
    }
}
