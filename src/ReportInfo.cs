/*
 * Reads report metadata stored as custom properties on an Excel worksheet and uses it to choose a
 * report implementation. ReportInfo wraps either a worksheet or a workbook. The workbook
 * constructor leaves the sheet unset until IsLORDALOR finds the "Report" sheet, so the property
 * getters on such an instance need that call first. ReportFactory.Create reads Version and
 * AnalysisType through ReportInfo and returns a MetaGenome report only for version "4.0" with
 * MetaGenome analysis, and null otherwise. Most string getters turn a missing property into an
 * empty string, but Company, JSONDataTable and DataPath can return null.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddIn1
{
    public enum ReportType { UnKnown, BASIC, STANDARD, COMPACT, TEST, SingleCell }
    // Add new types here
    public enum AnalysisType { UnKnown, MetaGenome, Food, Food3, Personal, SuperBrand, ADVANCED, Extra, Repeat, Repeat_One, Repeat_Two }
    
    /// <summary>
    /// Factory class for Report
    /// </summary>
    public class ReportFactory
    {
        /// <summary>
        /// Reading ReportType parses the stored property, so a report without a valid ReportType
        /// throws here before the version is checked.
        /// </summary>
        public static BaseReport_meta Create(ReportInfo ri)
        {
            if (ri.ReportType == ReportType.TEST)
            {
            }
            Debug.WriteLine(ri.Version);

            // The match is an exact string comparison, so "4" or "4.00" fall through to null, as
            // does an empty Version.
            switch (ri.Version)
            {
                case "4.0":
                    return CreateVersion3(ri);
            }
            return null;
        }
        /// <summary>
        /// Returns null for every AnalysisType except MetaGenome. Reading AnalysisType throws if
        /// the stored text is neither a member name nor a number.
        /// </summary>
        private static BaseReport_meta CreateVersion3(ReportInfo ri)
        {
            if (ri.AnalysisType == AnalysisType.MetaGenome)
            {
                return new ExcelAddIn1.Reports.Version3.MetaGenome(ri);
            }
            return null;
        }
    }
    public class ReportInfo
    {
        private const string LastUpdateVersion = "2.0";
        Excel.Worksheet sheet;
        Excel.Workbook Wb;
        /// <summary>
        /// Only the worksheet is set here; Workbook stays null, so IsLORDALOR cannot be used on an
        /// instance built this way.
        /// </summary>
        public ReportInfo(Excel.Worksheet sheet)
        {
            this.sheet = sheet;
        }
        /// <summary>
        /// Only the workbook is set here; every sheet-based property works on a null sheet until
        /// IsLORDALOR assigns one.
        /// </summary>
        public ReportInfo(Excel.Workbook Wb)
        {
            this.Wb = Wb;
        }
        /// <summary>
        /// As a side effect, this replaces the wrapped sheet with the workbook's "Report" sheet,
        /// even when the result is false. Later property reads use that sheet.
        /// </summary>
        public bool IsLORDALOR()
        {
            sheet = ExcelUtils.GetWorkSheetByID(Wb, "Report");
            if (sheet == null)
                return false;
            foreach(Excel.CustomProperty cp in sheet.CustomProperties)
            {
                if(cp.Name == "Company")
                {
                    string value = cp.Value as string;
                    // The comparison is ordinal and case-sensitive, so only lowercase "lordalor"
                    // matches.
                    if (value.Equals("lordalor"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Looks only at the sheet passed in, not the wrapped one, and compares its name exactly. A
        /// sheet named "data" gives false; a sheet named "Data" or any other name gives true.
        /// </summary>
        public bool IsLORDALOR2( Excel.Worksheet sheet)
        {
            if (sheet.Name == "data")    //새로 만든 양식은 data챠트에 info값 존재
                return false;
            return true;
        }


        public bool IsLUVCheck()
        {
            // Both strings are parsed with the invariant culture, so "2.0" reads the same on
            // machines whose decimal separator is a comma. An empty Version (none set) is not up
            // to date; a non-numeric one throws FormatException here.
            return !string.IsNullOrEmpty(Version) && (float.Parse(LastUpdateVersion, System.Globalization.CultureInfo.InvariantCulture) <= float.Parse(Version, System.Globalization.CultureInfo.InvariantCulture));
        }
        public Excel.Workbook Workbook
        {
            get
            {
                return Wb;
            }
        }
        public Excel.Worksheet Worksheet
        {
            get
            {
                return sheet;
            }
        }
        public string Company
        {
            get {
                return ExcelUtils.GetProperties(sheet, "Company") as string;
            }
        }
        /// <summary>
        /// The setter writes through to the worksheet's "Version" custom property, so IsLUVCheck
        /// and ReportFactory.Create see the new value on their next read.
        /// </summary>
        public string Version
        {
            get {
                dynamic version = ExcelUtils.GetProperties(sheet, "Version");
                return version != null ? version as string : string.Empty;
            }
            set
            {
                ExcelUtils.SetProperties(sheet, "Version", value);
            }
        }
        public string SheetID
        {
            get {
                dynamic sheetid = ExcelUtils.GetProperties(sheet, "SheetID");
                return sheetid != null ? sheetid as string : string.Empty;
            }
        }
        /// <summary>
        /// Enum.Parse here is case-sensitive, so a stored "basic" throws instead of mapping to
        /// BASIC.
        /// </summary>
        public ReportType ReportType
        {
            get {
                return (ReportType)Enum.Parse(typeof(ReportType), ExcelUtils.GetProperties(sheet, "ReportType"));
            }
        }
        public AnalysisType AnalysisType
        {
            get {
                return (AnalysisType)Enum.Parse(typeof(AnalysisType), ExcelUtils.GetProperties(sheet, "AnalysisType"));
            }
        }
        public string SampleList
        {
            get {
                dynamic samples = ExcelUtils.GetProperties(sheet, "SampleList");
                return samples != null ? samples as string : string.Empty;
            }
        }
        public string GoList
        {
            get {
                dynamic goList = ExcelUtils.GetProperties(sheet, "GoList");
                return goList != null ? goList as string : string.Empty;
            }
        }
        public string GeneGroupList
        {
            get {
                dynamic geneGroupList = ExcelUtils.GetProperties(sheet, "GeneGroupList");
                return geneGroupList != null ? geneGroupList as string : string.Empty;
            }
        }
        public string GeneGroupCompareList
        {
            get
            {
                dynamic geneGroupCompareList = ExcelUtils.GetProperties(sheet, "GeneGroupCompareList");
                return geneGroupCompareList != null ? geneGroupCompareList as string : string.Empty;
            }
        }
        /// <summary>
        /// Stores info under any property name, so later reads through GetProperties or the named
        /// getters return it.
        /// </summary>
        public void SetProperties(string groupName, string info)
        {
            ExcelUtils.SetProperties(sheet, groupName, info);
        }
        /// <summary>
        /// Unlike the fixed getters, this reads any named property and gives an empty string when
        /// it is missing.
        /// </summary>
        public string GetProperties(string groupName)
        {
            dynamic ret = ExcelUtils.GetProperties(sheet, groupName);
            return ret != null ? ret as string : string.Empty;
        }
        public string JSONDataTable
        {
            get
            {
                return ExcelUtils.GetProperties(sheet, "DataTable") as string;
            }
        }
        public bool IsExportData
        {
            get
            {
                string isExport = ExcelUtils.GetProperties(sheet, "IsExportData") as string;
                // A missing property reads as false; otherwise only "True" or "False", in any
                // letter case, parse.
                return isExport != null && bool.Parse(isExport);
            }
        }
        public string DataPath
        {
            get
            {
                return ExcelUtils.GetProperties(sheet, "DataPath") as string;
            }
        }
    }

}
