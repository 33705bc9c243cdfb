/*
 * Checks that ReportInfo recognises a report workbook in the test host and reads its sheet,
 * version and types, and that ReportFactory builds a MetaGenome for version 4.0 but gives null for
 * 3.0.
 */
using Xunit;

namespace ExcelAddIn1.Tests
{
    public class ReportInfoTests
    {
        private static readonly string[] Samples = { "S1", "S2" };

        [Fact]
        public void ReportWorkbookIsRecognisedAndItsPropertiesRead()
        {
            var wb = AddInHost.Open("report.json", AddInHost.Report("4.0", Samples, new object[] { "id1", "ASV1", "Firmicutes", 0.5, 3, 0.1, 1 }));
            var info = new ReportInfo(wb);

            // IsLORDALOR is called first here, as in the factory test, where its result is ignored
            // and it runs only for its effect before Worksheet and the properties are read.
            Assert.True(info.IsLORDALOR());
            Assert.Equal("Report", info.Worksheet.Name);
            Assert.Equal("4.0", info.Version);
            Assert.Equal(ReportType.STANDARD, info.ReportType);
            Assert.Equal(AnalysisType.MetaGenome, info.AnalysisType);
            Assert.True(info.IsLUVCheck());
            Assert.False(info.IsExportData);

            // A report of an older layout sets no Version: it is not up to date.
            ExcelUtils.DelProperties(info.Worksheet, "Version");
            Assert.False(info.IsLUVCheck());
        }

        [Fact]
        public void WorkbookWithoutReportSheetIsNotAReport()
        {
            var sheet = new AddInHost.Sheet { Name = "Sheet1" };
            sheet.Cells.Add(new System.Collections.Generic.List<object> { "a" });
            var wb = AddInHost.Open("plain.json", sheet);

            // IsLORDALOR gives false, without throwing, for a workbook with one plain sheet and no
            // report properties.
            Assert.False(new ReportInfo(wb).IsLORDALOR());
        }

        [Fact]
        public void FactoryBuildsMetaGenomeOnlyForVersion4()
        {
            var wb = AddInHost.Open("v4.json", AddInHost.Report("4.0", Samples, new object[] { "id1", "ASV1", "Firmicutes", 0.5, 3, 0.1, 1 }));
            var info = new ReportInfo(wb);
            info.IsLORDALOR();
            Assert.IsType<Reports.Version3.MetaGenome>(ReportFactory.Create(info));

            var old = AddInHost.Open("v3.json", AddInHost.Report("3.0", Samples, new object[] { "id1", "ASV1", "Firmicutes", 0.5, 3, 0.1, 1 }));
            var oldInfo = new ReportInfo(old);
            oldInfo.IsLORDALOR();
            // The same layout marked version 3.0 gives null rather than an exception.
            Assert.Null(ReportFactory.Create(oldInfo));
        }
    }
}
