/*
 * Base class for a report tied to one Excel worksheet. GenerateReportData loads the report's
 * sample list, gene group names, data table and per-group JSON from the ReportInfo properties into
 * memory. Callers can then select samples and gene groups, filter sheet rows with AutoFilter, and
 * read cell values by finding header cells with whole-cell Find. The in-memory table is queried
 * with LINQ to map between the PrimaryKey column and the #ASV or Name column, while cell reads go
 * through the live worksheet. OnBeforeSave clears filters, protects the sheet and writes the
 * in-memory state back as JSON properties; OnAfterSave and Save refresh through IReportController
 * when the runtime type implements it, then unprotect the sheet.
 */
using ExcelAddIn1.Code;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DataTable = System.Data.DataTable;

namespace ExcelAddIn1
{
    /// <summary>
    /// Subclasses override the virtual members (Filter, GenerateReportData, AddGeneGroup, Update
    /// and the expression builders); the base versions of these show a message box, throw
    /// NotSupportedException or return false.
    /// </summary>
    public abstract class BaseReport_meta
    {
        /// <summary>
        /// Supplies the workbook, worksheet and stored JSON properties; it is set once in the
        /// constructor and read by Info, Name, Sheet and Save.
        /// </summary>
        protected ReportInfo ri;
        /// <summary>
        /// Filled from Info.SampleList by GenerateReportData and written back by
        /// ApplyChangedReportData; it is null until GenerateReportData runs, so Compares and the
        /// ...WithGene methods need that call first.
        /// </summary>
        protected List<string> compareList;
        public List<string> compareGroupList;
        /// <summary>
        /// Returned by QuickGos; GenerateReportData replaces a null value with an empty list.
        /// </summary>
        protected List<string> goList;
        /// <summary>
        /// Each name is also the property key under which that group's JSON is stored, which
        /// GenerateReportData loads into geneGroupDict.
        /// </summary>
        public List<string> geneGroupList;        
        /// <summary>
        /// Cache behind DataRange, computed from the used range on first access and reused
        /// afterwards.
        /// </summary>
        Range oDataRange = null;
        
        public UserInfo UserInfo = new UserInfo();
        public DataTable table = null;
        public FeatureType FeatureFilterType = FeatureType.Both;
        public FilterType GeneGroupFilterType = FilterType.AND;
        
        
        /// <summary>
        /// Selects the suffix that GetHeaderName appends; ID, ASV, W and SigW have no case there
        /// and map to an empty string.
        /// </summary>
        public enum HEADERTYPE
        {
            ID,
            ASV,
            Taxonomy,RelativeAboundance, FeatureCount, CLR, W, SigW, effSize, Ancom
        }
        
        /// <summary>
        /// Names may repeat: AddSelectSample appends without checking, and DelSelectSample removes
        /// only the first match.
        /// </summary>
        protected List<string> selectSampleList = new List<string>();        
        /// <summary>
        /// Read by GetGeneListWithSelectGeneGroup(FilterType); every entry must be a key in
        /// geneGroupDict, or that lookup throws KeyNotFoundException.
        /// </summary>
        protected List<string> selectGeneGroupList = new List<string>();
        /// <summary>
        /// Becomes true only at the end of GenerateReportData's load path.
        /// </summary>
        protected bool isOpenSuccessed = false;
        /// <summary>
        /// Filled by GenerateReportData, shrunk by DelGeneGroup, and written out by
        /// ApplyChangedReportData, which uses its keys as the saved group list.
        /// </summary>
        public Dictionary<string, GeneGroupInfo_meta> geneGroupDict = new Dictionary<string, GeneGroupInfo_meta>();
        public BaseReport_meta(ReportInfo ri)
        {
            this.ri = ri;
        }

        /// <summary>
        /// Returns the same table instance that GenerateReportData or GenerateReportData3 set, not
        /// a copy; if neither has run, table is null and reading table.Rows throws.
        /// </summary>
        public DataTable GetDataTable()
        {
            for (int row = 0; row < table.Rows.Count; row++)
            {
                for (int col = 0; col < table.Columns.Count; col++)
                {
                    string key = table.Columns[col].ColumnName;
                    string value = table.Rows[row][col].ToString();
                }
            }
            return table;
        }
        public ReportInfo Info { get { return ri; } }
        /// <summary>
        /// Stored as a string sheet property named "Feature Count". The getter uses float.Parse,
        /// which follows the current culture and throws if the property is missing or not numeric;
        /// for example, a stored "2" reads back as 2.
        /// </summary>
        public float FeatureCount
        {
            get
            {
                string res = ExcelUtils.GetProperties(Sheet, "Feature Count") as String;
                return float.Parse(res);
            }
            set
            {
                ExcelUtils.SetProperties(Sheet, "Feature Count", value.ToString());
            }
        }        
        /// <summary>
        /// This upper threshold equals FeatureCount unless a subclass overrides it.
        /// </summary>
        public virtual float UPFeatureCount {
            get
            {
                return FeatureCount;
            }
        }
        /// <summary>
        /// The reciprocal of FeatureCount: 2 gives 0.5 and 4 gives 0.25. A stored 0 gives float
        /// positive infinity, because float division does not throw.
        /// </summary>
        public virtual float DNFeatureCount
        {
            get
            {
                return  1/ FeatureCount;
            }
        }

        /// <summary>
        /// Freezing applies at the active cell, so the panes are unfrozen, C3 is selected and they
        /// are frozen again, which keeps rows 1-2 and columns A-B in view. Select works only when
        /// Sheet is the active sheet; if it throws, the exception is shown and panes freeze at
        /// whatever cell is active.
        /// </summary>
        public void FreezePane()
        {
            Globals.ExDEGAAddIn.Application.ActiveWindow.FreezePanes = false;
            try
            {
                Range oNoFreezeRange = (Range)Sheet.Cells[3, 3];
                oNoFreezeRange.Select();
            }
            catch (Exception ex)
            {
                MessageBox.Show("오류가 발생 했습니다.\n프로그램 개선을 위해 에러 메세지를 스크린샷으로 보내주세요.\n" + ex.ToString(), "ExMEGA");
            }
            Globals.ExDEGAAddIn.Application.ActiveWindow.FreezePanes = true;
        }

        /// <summary>
        /// Takes the caller's table as it is and replaces the current one; it reads no stored JSON
        /// and does not set isOpenSuccessed.
        /// </summary>
        public virtual DataTable GenerateReportData3(DataTable originData)
        {
            table = originData;
            return table;
        }
        public string Name { get { return ri.Workbook.Name; } }
        public Worksheet Sheet { get { return ri.Worksheet; } }

        /// <summary>
        /// Searches only the ASV header's column, from the header row down to row
        /// UsedRange.Rows.Count, for a cell whose whole content equals gene, and returns null when
        /// nothing matches. The caller owns the returned Range.
        /// </summary>
        public Range FindGeneSymbolPos(string gene)
        {
            Range oBeginRange = null;
            Range oEndRange = null;
            Range filterRange = null;

            try
            {
                int geneSymbolCol = GetGeneSymbolPos().Column;
                int geneSymbolRow = GetGeneSymbolPos().Row;

                oBeginRange = (Range)Sheet.Cells[geneSymbolRow, geneSymbolCol];
                oEndRange = (Range)Sheet.Cells[Sheet.UsedRange.Rows.Count, geneSymbolCol];
                filterRange = Sheet.Range[oBeginRange, oEndRange];

                // After is left missing, so the search starts after the range's first cell (the
                // header) and wraps back to it last.
                return filterRange.Find(gene,
                            System.Type.Missing,
                            System.Type.Missing,
                            XlLookAt.xlWhole,
                            System.Type.Missing, XlSearchDirection.xlNext,
                            System.Type.Missing, System.Type.Missing, System.Type.Missing);
            }
            finally
            {
                // Only the helper ranges are released here; the Range returned by Find stays live
                // for the caller.
                if (oBeginRange != null) { Marshal.ReleaseComObject(oBeginRange); }
                if (oEndRange != null) { Marshal.ReleaseComObject(oEndRange); }
                if (filterRange != null) { Marshal.ReleaseComObject(filterRange); }
            }
        }

        /// <summary>
        /// Covers the header row from the ASV header cell across to column UsedRange.Columns.Count.
        /// </summary>
        Range GetHeaderRange()
        {
            Range oBeginRange = (Range)Sheet.Cells[GetGeneSymbolPos().Row, GetGeneSymbolPos().Column];
            Range oEndRange = (Range)Sheet.Cells[GetGeneSymbolPos().Row, this.Sheet.UsedRange.Columns.Count];
            return Sheet.Range[oBeginRange, oEndRange];
        }

        /// <summary>
        /// Because of xlWhole, only a cell whose entire text is "ASV" matches, so "#ASV" does not.
        /// It returns null when no cell matches, and callers that read .Row or .Column then throw
        /// NullReferenceException.
        /// </summary>
        public Range GetGeneSymbolPos()
        {
            return Sheet.UsedRange.Find("ASV",
                        System.Type.Missing,
                        System.Type.Missing,
                        XlLookAt.xlWhole,
                        System.Type.Missing, XlSearchDirection.xlNext,
                        System.Type.Missing, System.Type.Missing, System.Type.Missing);
        }
        /// <summary>
        /// Same whole-cell lookup as GetGeneSymbolPos, but for the header text held in PrimaryKey.
        /// </summary>
        protected Range GetPrimaryKeyPos()
        {
            return Sheet.UsedRange.Find(PrimaryKey,
                        System.Type.Missing,
                        System.Type.Missing,
                        XlLookAt.xlWhole,
                        System.Type.Missing, XlSearchDirection.xlNext,
                        System.Type.Missing, System.Type.Missing, System.Type.Missing);
        }
        /// <summary>
        /// General header lookup used by the filter and data readers; it returns null when no
        /// cell's whole text equals find.
        /// </summary>
        protected Range FindPos(string find)
        {
            return Sheet.UsedRange.Find(find,
                        System.Type.Missing,
                        System.Type.Missing,
                        XlLookAt.xlWhole,
                        System.Type.Missing, XlSearchDirection.xlNext,
                        System.Type.Missing, System.Type.Missing, System.Type.Missing);
        }

        //사용된 데이터의 영역 리턴(Header 제외)
        protected Range DataRange
        {
            // Runs from A2 to the cell at (used row count, used column count); for example, a used
            // range of A1:F101 gives A2:F101. The result is cached in oDataRange on first use.
            get
            {
                if (oDataRange == null)
                {
                    Range oBeginRange = null;
                    Range oEndRange = null;

                    oBeginRange = (Range)Sheet.Cells[2, 1];
                    oEndRange = (Range)Sheet.Cells[Sheet.UsedRange.Rows.Count, this.Sheet.UsedRange.Columns.Count];
                    oDataRange = Sheet.Range[oBeginRange, oEndRange];
                }
                return oDataRange;
            }
        }

        /// <summary>
        /// The base version only shows a "not supported" message; the overloads below behave the
        /// same until a subclass overrides them.
        /// </summary>
        public virtual void Filter(string expression)
        {
            MessageBox.Show("현재 버전에서는 지원되지 않습니다.");
        }
        public virtual void FilterClear(string expression, string taxonomy, List<string> target)
        {
            MessageBox.Show("현재 버전에서는 지원되지 않습니다.");
        }

        public virtual void Filter(string expression, string taxonomy, List<string> target)
        {
            MessageBox.Show("현재 버전에서는 지원되지 않습니다.");
        }


        /// <summary>
        /// Turning AutoFilterMode off removes any existing filter, and AutoFilter on field 1 with
        /// no criteria then restores the dropdowns with every row visible. Screen updating ends at
        /// the value passed in, so false leaves it off for the caller.
        /// </summary>
        public void FilterAllData(bool screenUpdating = true)
        {
            Globals.ExDEGAAddIn.Application.ScreenUpdating = false;
            this.Sheet.AutoFilterMode = false;
            DataRange.AutoFilter(1,
                System.Type.Missing,
                XlAutoFilterOperator.xlAnd,
                System.Type.Missing,
                System.Type.Missing);
            Globals.ExDEGAAddIn.Application.ScreenUpdating = screenUpdating;
        }

        /// <summary>
        /// The criterion "=" on field 1 keeps only rows whose column A cell is blank, so every row
        /// with a value in column A is hidden.
        /// </summary>
        public void FilterNoData(bool screenUpdating = true)
        {
            Globals.ExDEGAAddIn.Application.ScreenUpdating = false;
            this.Sheet.AutoFilterMode = false;
            DataRange.AutoFilter(1,
                "=",
                XlAutoFilterOperator.xlAnd,
                System.Type.Missing,
                System.Type.Missing);
            Globals.ExDEGAAddIn.Application.ScreenUpdating = screenUpdating;
        }

        
        /// <summary>
        /// An empty value array returns before anything changes, so the current filter stays.
        /// Otherwise the sheet is unprotected, the filter is reset to show every row, and the key's
        /// column is limited to exactly the listed values with xlFilterValues. For example, key "K"
        /// in column D with {"x","y"} keeps rows whose D cell is x or y. The sheet is left
        /// unprotected.
        /// </summary>
        public void FilterWithKey(string key, string[] value, bool screenUpdating)
        {
            if (value.Length == 0)
                return;

            Globals.ExDEGAAddIn.Application.ScreenUpdating = false;
            try
            {
                Sheet.Unprotect("<SHEET_PROTECTION_PASSWORD>");
                DataRange.AutoFilter(1,
                     System.Type.Missing,
                     XlAutoFilterOperator.xlAnd,
                     System.Type.Missing,
                     System.Type.Missing);

                // The field index passed to AutoFilter is relative to DataRange, which starts at
                // column A, so the sheet column number can be used as is. If the key header is not
                // found, FindPos returns null and this line throws; screen updating is still set
                // back below.
                int col = FindPos(key).Column;
                // The fifth argument is VisibleDropDown, so true keeps the filter arrows shown.
                DataRange.AutoFilter(col,
                    value, XlAutoFilterOperator.xlFilterValues,
                    System.Type.Missing, true);
            }
            finally
            {
                Globals.ExDEGAAddIn.Application.ScreenUpdating = screenUpdating;
            }
        }

        /// <summary>
        /// Filters on the PrimaryKey column, so PrimaryKey must hold header text that is present on
        /// the sheet.
        /// </summary>
        public void FilterWithKey(string[] value, bool screenUpdating = true)
        {
            FilterWithKey(PrimaryKey, value, screenUpdating);
        }

        /// <summary>
        /// taxon is the header text of the column to filter; this behaves exactly like
        /// FilterWithKey.
        /// </summary>
        public void FilterWithTaxon(string taxon, string[] value, bool screenUpdating = true)
        {
            FilterWithKey(taxon, value, screenUpdating);
        }

        /// <summary>
        /// Header text of the ID column, also used as a column name in table by the ID lookups.
        /// This class never assigns it, so it must be set before FilterWithKey(string[]),
        /// GetKeyData or the ID lookups run.
        /// </summary>
        public string PrimaryKey { get; set; }

        public List<string> Compares {
            get {
                return compareList;
            }
        }
        public List<string> CompareGroups
        {
            get
            {
                return compareGroupList;
            }
        }
        

        public virtual List<string> QuickGos {
            get {
                return goList;
            }
        }
        


        #region Compare 선택 관련 메서드 및 프로퍼티
        public int SelectedSampleCount { get { return selectSampleList.Count; } }        

        /// <summary>
        /// Replaces the whole selection with this one name.
        /// </summary>
        public void SelectSample(string sampleName)
        {
            RemoveSelectAllSample();
            AddSelectSample(sampleName);
        }

        public void AddSelectSample(string sampleName)
        {
            selectSampleList.Add(sampleName);
        }

        public void DelSelectSample(string sampleName)
        {
            selectSampleList.Remove(sampleName);
        }        

        public void RemoveSelectAllSample()
        {
            selectSampleList.Clear();
        }

        #endregion
        #region GeneGroup 선택 관련 메서드 및 프로퍼티

        public int SelectedGeneGroupCount { get { return selectGeneGroupList.Count; } }        

        /// <summary>
        /// Appends without checking for duplicates or for a matching key in geneGroupDict.
        /// </summary>
        public void AddSelectGeneGroup(string goName)
        {
            selectGeneGroupList.Add(goName);
        }

        /// <summary>
        /// List.Remove drops only the first match, and a missing name is ignored.
        /// </summary>
        public void DelSelectGeneGroup(string goName)
        {
            selectGeneGroupList.Remove(goName);
        }
        public void RemoveAllSelectGeneGroup()
        {
            selectGeneGroupList.Clear();
        }

        #endregion

        public bool IsOpenSuccessed
        {
            get { return isOpenSuccessed; }
        }
        /// <summary>
        /// Runs before the workbook saves. It unprotects the sheet, shows all rows, then protects
        /// it with UserInterfaceOnly, AllowFormattingColumns, AllowSorting and AllowFiltering set
        /// to true (positions 5, 7, 14 and 15 of Protect). Last, it stores compareList, table and
        /// the gene groups as JSON properties so they are saved with the file.
        /// </summary>
        public void OnBeforeSave()
        {
            Sheet.Unprotect("<SHEET_PROTECTION_PASSWORD>");
            FilterAllData();
            Sheet.Protect("<SHEET_PROTECTION_PASSWORD>",
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                true,
                System.Type.Missing,
                true,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                true,
                true,
                System.Type.Missing);

            ApplyChangedReportData();
        }

        /// <summary>
        /// Counterpart of OnBeforeSave: it refreshes the report, then leaves the sheet unprotected
        /// for editing.
        /// </summary>
        public void OnAfterSave()
        {
            // The as-cast gives null when the runtime type does not implement IReportController,
            // and then Update is skipped.
            if(this as IReportController != null)
                (this as IReportController).Update(FeatureType.Both);

            Sheet.Unprotect("<SHEET_PROTECTION_PASSWORD>");
        }

        /// <summary>
        /// Explicit save: it shows all rows, protects with the same options as OnBeforeSave, saves
        /// the workbook, refreshes, unprotects and confirms with a message. FilterAllData(false)
        /// leaves screen updating off. This method does not call ApplyChangedReportData itself.
        /// </summary>
        public void Save()
        {
            FilterAllData(false);            
            ri.Worksheet.Protect("<SHEET_PROTECTION_PASSWORD>",
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                true,
                System.Type.Missing,
                true,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                true,
                true,
                System.Type.Missing);
            ri.Workbook.Save();

            if (this as IReportController != null)
                (this as IReportController).Update(FeatureType.Both);

            ri.Worksheet.Unprotect("<SHEET_PROTECTION_PASSWORD>");
            MessageBox.Show("레포트가 저장 되었습니다.", "Northwind Lab");
        }

        /// <summary>
        /// Loads only once: when table is already set, it is returned unchanged and no properties
        /// are read. Otherwise the sample list, group name list and data table are deserialized
        /// from the ReportInfo JSON strings. Then the property stored under each group name is
        /// parsed into a GeneGroupInfo_meta and added to geneGroupDict.
        /// </summary>
        public virtual DataTable GenerateReportData()
        {
            if (table != null)
                return table;
            else
            {
                compareList = JsonConvert.DeserializeObject<List<string>>(Info.SampleList);
                geneGroupList = JsonConvert.DeserializeObject<List<string>>(Info.GeneGroupList);
                table = JsonConvert.DeserializeObject<DataTable>(Info.JSONDataTable);

                if (goList == null)
                    goList = new List<string>();
                // If the stored list deserializes to null, an empty list makes the loop below run
                // zero times.
                if (geneGroupList == null)
                    geneGroupList = new List<string>();
                foreach (string goKey in geneGroupList)
                {
                    string json = Info.GetProperties(goKey);
                    // A group with no stored JSON is skipped and stays out of geneGroupDict,
                    // though its name remains in geneGroupList.
                    if (!string.IsNullOrEmpty(json))
                    {
                        try
                        {
                            GeneGroupInfo_meta ggi = JsonConvert.DeserializeObject<GeneGroupInfo_meta>(json);
                            // Dictionary.Add throws on a repeated name, and malformed JSON throws
                            // on parse. The catch below shows either exception, and loading goes
                            // on with the next group.
                            geneGroupDict.Add(goKey, ggi);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.ToString());
                        }
                    }
                }

                // Set even when some groups failed, because those failures are caught one group at
                // a time.
                isOpenSuccessed = true;
                return table;
            }
        }

        /// <summary>
        /// Writes the in-memory state back: the sample list, table and group names as sheet
        /// properties through ExcelUtils, and each group's JSON through ri.SetProperties under its
        /// name, the same key GenerateReportData reads it from. The group list comes from
        /// geneGroupDict.Keys, so groups removed by DelGeneGroup drop out of it.
        /// </summary>
        public virtual void ApplyChangedReportData()
        {
            ExcelUtils.SetProperties(Sheet, "SampleList", JsonConvert.SerializeObject(compareList));
            ExcelUtils.SetProperties(Sheet, "DataTable", JsonConvert.SerializeObject(table));
            ExcelUtils.SetProperties(Sheet, "GeneGroupList", JsonConvert.SerializeObject(geneGroupDict.Keys));
            foreach(KeyValuePair<string, GeneGroupInfo_meta> kv in geneGroupDict)
            {
                ri.SetProperties(kv.Key, JsonConvert.SerializeObject(kv.Value));
            }
        }


        /// <summary>
        /// The base version throws; quick GO groups are supported only by overrides.
        /// </summary>
        public virtual bool AddGeneGroupWithQuickGo(string name, string file)
        {
            throw new NotSupportedException();

        }
        public virtual void DelGeneGroupWithQuickGo(string name)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Uses the dictionary's default string comparer, so the match is case-sensitive.
        /// </summary>
        public bool IsGeneGroup(string addGroupName)
        {
            return geneGroupDict.ContainsKey(addGroupName);
        }
        /// <summary>
        /// The base version adds nothing and reports false.
        /// </summary>
        public virtual bool AddGeneGroup(string groupName, GeneGroupInfo_meta data)
        {

            return false;
        }

        /// <summary>
        /// Does nothing when the name is missing. It leaves selectGeneGroupList unchanged, so a
        /// removed name that is still selected makes GetGeneListWithSelectGeneGroup(FilterType)
        /// throw.
        /// </summary>
        public void DelGeneGroup(string groupName)
        {
            if (geneGroupDict.ContainsKey(groupName))
            {
                geneGroupDict.Remove(groupName);
            }
        }
        /// <summary>
        /// Returns null for an unknown name instead of throwing.
        /// </summary>
        public GeneGroupInfo_meta GetGeneGroup(string groupName)
        {
            if (geneGroupDict.ContainsKey(groupName))
            {
                return geneGroupDict[groupName];
            }

            return null;
        }

        /// <summary>
        /// Both this and GetControlName return the input unchanged, so in GetNormalizedRCWithGene
        /// each compare contributes just its own name.
        /// </summary>
        public string GetExternalName(string sampleName)
        {
            return sampleName;
        }
        public string GetControlName(string sampleName)
        {
            return sampleName;
        }

        #region Get Data

        /// <summary>
        /// Reads the cells in the key's column, from below the header down to row
        /// UsedRange.Rows.Count, as strings. With filter true, only visible cells are read through
        /// SpecialCells(xlCellTypeVisible), so rows hidden by AutoFilter are left out. When no cell
        /// is visible, SpecialCells throws a COMException, which is caught and an empty list
        /// returned. A missing header gives a null keyPos and a NullReferenceException, which that
        /// catch does not handle.
        /// </summary>
        public List<string> GetKeyData(string key, bool filter = true)
        {
            Range keyPos = null;
            Range oBeginRange = null;
            Range oEndRange = null;
            List<string> values = new List<string>();

            try
            {
                keyPos = this.FindPos(key);
                oBeginRange = (Range)Sheet.Cells[keyPos.Row + 1, keyPos.Column];

                oEndRange = (Range)Sheet.Cells[Sheet.UsedRange.Rows.Count, keyPos.Column];

                if (filter)
                {
                    Array target = Sheet.Range[oBeginRange, oEndRange].Cells.SpecialCells(XlCellType.xlCellTypeVisible).Value2 as Array;
                    string[] works = ExcelUtils.ConvertToStringArray(target, true);
                    
                    values = new List<string>(works);
                }                    
                else
                {
                    Array target = Sheet.Range[oBeginRange, oEndRange].Cells.Value2 as Array;
                    string[] works = ExcelUtils.ConvertToStringArray(target, true);
                    
                    values = new List<string>(works);
                }
            }
            catch (COMException ex)
            {
                Console.WriteLine("필터링된 데이터가 없습니다."); //포인트 데이터가 없을때 Exception 발생
            }
            finally
            {
                if (keyPos != null)
                {
                    Marshal.ReleaseComObject(keyPos);
                }
                if (oBeginRange != null)
                {
                    Marshal.ReleaseComObject(oBeginRange);
                }
                if (oEndRange != null)
                {
                    Marshal.ReleaseComObject(oEndRange);
                }
            }
            return values;
        }

        /// <summary>
        /// Reads the PrimaryKey column, so PrimaryKey must be set.
        /// </summary>
        public List<string> GetKeyData(bool filter = true)
        {
            return GetKeyData(PrimaryKey, filter);
        }

        /// <summary>
        /// Reads one sample's column as a typed list. It finds the key header, looks for the sample
        /// header in the row directly below it, then reads every cell below that header, ignoring
        /// filters. For float, unparseable text and NaN both become 0; for string, the text is
        /// added as it is; any other T gives an empty list.
        /// </summary>
        public List<T> GetKeyData<T>(string key, string sample)
        {
            Range keyPos = null;
            Range oBeginRange = null;
            Range oEndRange = null;            
            try
            {
                keyPos = FindPos(key);
                oBeginRange = (Range)Sheet.Cells[keyPos.Row + 1, keyPos.Column];
                oEndRange = (Range)Sheet.Cells[keyPos.Row + 1, this.Sheet.UsedRange.Columns.Count];

                // The sample header is searched as a whole cell in the row below the key, from
                // the key's column on, and keyPos is overwritten. Only that last Range is released
                // in finally.
                keyPos = Sheet.Range[oBeginRange, oEndRange].Find(sample,
                        oEndRange,
                       System.Type.Missing,
                       XlLookAt.xlWhole,
                       System.Type.Missing,
                       XlSearchDirection.xlNext,
                       System.Type.Missing,
                       System.Type.Missing,
                       System.Type.Missing);

                // Data starts one row below the sample header. If the sample header was not found,
                // keyPos is null and this line throws.
                oBeginRange = (Range)Sheet.Cells[keyPos.Row + 1, keyPos.Column];
                oEndRange = (Range)Sheet.Cells[Sheet.UsedRange.Rows.Count, keyPos.Column];

                List<T> result = new List<T>();
                Type T_TYPE = typeof(T);

                Array target = Sheet.Range[oBeginRange, oEndRange].Cells.Value2 as Array;
                string[] works = ExcelUtils.ConvertToStringArray(target, true);

                foreach (string work in works)
                {

                    // For example, "1.5" adds 1.5, "NaN" parses to NaN and adds 0, and "abc" fails
                    // TryParse, which leaves parseValue at 0, so 0 is added.
                    if (T_TYPE == typeof(float))
                    {
                        float parseValue = 0f;
                        if (float.TryParse(work, out parseValue))
                        {
                            parseValue = float.IsNaN(parseValue) ? 0 : parseValue;
                        }
                        result.Add((T)(object)parseValue);
                    }
                    else if (T_TYPE == typeof(string))
                    {
                        result.Add((T)(object)work);
                    }                    
                }

                return result;
            }
            finally
            {
                if (keyPos != null)
                {
                    Marshal.ReleaseComObject(keyPos);
                }
                if (oBeginRange != null)
                {
                    Marshal.ReleaseComObject(oBeginRange);
                }
                if (oEndRange != null)
                {
                    Marshal.ReleaseComObject(oEndRange);
                }
            }
        }
        
        /// <summary>
        /// Reads the cell at the sample header's column and the gene's row; for example, header
        /// "S1" in column E and the gene in row 12 read E12. Empty, non-numeric or NaN cells give
        /// 0, and a failed lookup on either side throws NullReferenceException.
        /// </summary>
        public float GetFoldchangeData(string sample, string gene)
        {
            int col = FindPos(sample).Column;
            int row = FindGeneSymbolPos(gene).Row;
            Range oRange = Sheet.Cells[row, col];
            float result = 0;
            if (oRange.Value2 == null)
                return result;
            if (float.TryParse(oRange.Value2.ToString(), out result) == false)
                return 0;
            result = float.IsNaN(result) ? 0 : result;

            return result;
        }


        /// <summary>
        /// Same cell lookup and zero rules as GetFoldchangeData, with the column taken from the
        /// header named single; the gene Range and the target cell are released in finally.
        /// </summary>
        public float GetNormalizedRCSingleData(string single, string gene)
        {
            Range oBeginRange = null;
            Range oEndRange = null;

            try
            {
                oEndRange = FindGeneSymbolPos(gene);
                int rowIdx = oEndRange.Row;
                int colIdx = FindPos(single).Column;
                oBeginRange = (Range)Sheet.Cells[rowIdx, colIdx];

                float result = 0;
                if (oBeginRange.Value2 == null)
                    return result;
                if (float.TryParse(oBeginRange.Value2.ToString(), out result) == false)
                    return 0;
                result = float.IsNaN(result) ? 0 : result;

                return result;

            }
            finally
            {
                if (oBeginRange != null)
                {
                    Marshal.ReleaseComObject(oBeginRange);
                }
                if (oEndRange != null)
                {
                    Marshal.ReleaseComObject(oEndRange);
                }
            }
        }

        /// <summary>
        /// Builds comma-joined "name|value" pairs over the distinct control and external names of
        /// Compares, in first-seen order. For example, compares {"A","B","A"} give orderedName
        /// {"A","B"} and a result such as "A|1.5,B|0". With no compares, rawValues stays empty and
        /// Remove(-1, 1) throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetNormalizedRCWithGene(string geneSymbol)
        {
            string rawValues = string.Empty;

            List<string> orderedName = new List<string>();

            string controlName;
            string externalName;
            foreach (string name in Compares)
            {
                controlName = GetControlName(name);
                externalName = GetExternalName(name);
                if (!orderedName.Contains(controlName))
                    orderedName.Add(controlName);
                if (!orderedName.Contains(externalName))
                    orderedName.Add(externalName);
            }

            foreach (string name in orderedName)
            {
                rawValues += name + "|" + GetNormalizedRCSingleData(name, geneSymbol).ToString() + ",";
            }
            // Drops the trailing comma added after the last pair.
            return rawValues.Remove(rawValues.Length - 1, 1);
        }

        /// <summary>
        /// Gives one value per compare in list order, duplicates included, for example
        /// "2.1,0,-0.5"; an empty Compares list throws on Remove the same way.
        /// </summary>
        public string GetFoldchangeWithGene(string geneSymbol)
        {
            string foldchangeValues = string.Empty;

            foreach (string compareName in Compares)
            {
                foldchangeValues += GetFoldchangeData(compareName, geneSymbol).ToString() + ",";
            }
            return foldchangeValues.Remove(foldchangeValues.Length - 1, 1);
        }

        #endregion

        /// <summary>
        /// These base expression builders throw; only subclasses supply filter expressions.
        /// </summary>
        public virtual string GetSignificantExpression(string sample, float upfold, float dnfold, FeatureType foldType)
        {
            throw new NotSupportedException();
        }
        public virtual string GetSignificantExpressions(string sample, float upfold, float dnfold, FeatureType foldType)
        {
            throw new NotSupportedException();
        }
        public virtual string GetGOFilterExpression(List<string> goList, FilterType type)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The base version throws; subclasses provide the refresh.
        /// </summary>
        public virtual void Update(FeatureType featureType = FeatureType.Both)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Throws KeyNotFoundException for an unknown group. It returns the stored list itself, so
        /// changes to the result change the group.
        /// </summary>
        public List<string> GetGeneListWithGeneGroup(string groupName)
        {
            return geneGroupDict[groupName].GroupIDs;
        }
        /// <summary>
        /// Combines the GroupIDs of the named groups from left to right: AND keeps IDs found in
        /// every group, and any other FilterType keeps IDs found in any group. For example, {a,b,c}
        /// and {b,c,d} give {b,c} for AND and {a,b,c,d} otherwise. A single name returns a copy of
        /// its list with any duplicates kept, an empty list returns null, and an unknown name
        /// throws KeyNotFoundException.
        /// </summary>
        public List<string> GetGeneListWithSelectGeneGroup(List<string> geneList, FilterType type)
        {
            if (geneList.Count != 0)
            {
                string goid = geneList[0];
                List<string> target = new List<string>(geneGroupDict[goid].GroupIDs);
                for (int i = 1; i < geneList.Count; i++)
                {
                    goid = geneList[i];
                    if (type == FilterType.AND)
                    {
                        target = target.Intersect(geneGroupDict[goid].GroupIDs).ToList();
                    }
                    else
                    {
                        target = target.Union(geneGroupDict[goid].GroupIDs).ToList();
                    }
                }
                return target;
            }
            else
                return null;
        }
        public List<string> GetGeneListWithSelectGeneGroup( FilterType type)
        {
            return GetGeneListWithSelectGeneGroup(selectGeneGroupList, type);
        }


        /// <summary>
        /// Maps symbols to PrimaryKey IDs using the in-memory table, not the sheet. The symbols are
        /// upper-cased and de-duplicated, and each row whose #ASV value (or Name value, when there
        /// is no #ASV column) matches case-insensitively adds its ID. Null or empty input returns
        /// null; if neither column exists, the result is an empty list. A null symbol cell throws
        /// on ToUpper.
        /// </summary>
        public List<string> GetIDListWithGeneSymbol(List<string> geneSymbol)
        {
            if (geneSymbol != null && geneSymbol.Count != 0)
            {
                geneSymbol = geneSymbol.ConvertAll(x => x.ToUpper());
                geneSymbol = geneSymbol.Distinct().ToList();
                List<string> targetListIds = new List<string>();
                

                // #ASV takes precedence when both columns exist.
                if (table.Columns.Contains("#ASV"))
                {					
                    var rows = table.AsEnumerable()
                        .Where(myRow => geneSymbol.Contains(myRow.Field<string>("#ASV").ToUpper()));

                    foreach (var row in rows)
                    {
                        targetListIds.Add(row.Field<string>(PrimaryKey));
                    }
                }
				
				else if (table.Columns.Contains("Name"))
                {
                    var rows = table.AsEnumerable()
                        .Where(myRow => geneSymbol.Contains(myRow.Field<string>("Name").ToUpper()));

                    foreach (var row in rows)
                    {
                        targetListIds.Add(row.Field<string>(PrimaryKey));
                    }
                }
                return targetListIds;
            }
            else
                return null;
        }
        /// <summary>
        /// Reverse of GetIDListWithGeneSymbol: IDs are compared case-insensitively with the
        /// PrimaryKey field, and the matching symbols are returned without duplicates in table
        /// order. Null or empty input returns null.
        /// </summary>
        public List<string> GetGeneSymbolListWithID(List<string> Ids)
        {
            if (Ids != null && Ids.Count != 0)
            {
                Ids = Ids.ConvertAll(x => x.ToUpper());
                List<string> targetListIds = new List<string>();
                var rows = table.AsEnumerable()
                    .Where(myRow => Ids.Contains(myRow.Field<string>(PrimaryKey).ToUpper()));
                foreach (var row in rows)
                {
                    if (table.Columns.Contains("#ASV"))
                    {
                        targetListIds.Add(row.Field<string>("#ASV"));
                    }
					
					else if (table.Columns.Contains("Name"))
                    {
                        targetListIds.Add(row.Field<string>("Name"));
                    }
                }
                targetListIds = targetListIds.Distinct().ToList();
                return targetListIds;
            }
            else
                return null;
        }
        
         /// <summary>
         /// Returns the symbol of the first row in table order whose ID matches case-insensitively,
         /// or an empty string when none does; a null ids throws on ToUpper.
         /// </summary>
         public string GetGeneSymbolWithID(string ids)
        {
            ids = ids.ToUpper();
            var rows = table.AsEnumerable()
                .Where(myRow => ids.Equals(myRow.Field<string>(PrimaryKey).ToUpper()));
            List<string> targetListIds = new List<string>();
            foreach (var row in rows)
            {
                if (table.Columns.Contains("#ASV"))
                {
                    targetListIds.Add(row.Field<string>("#ASV"));
                }
                else if (table.Columns.Contains("Name"))
                {
                    targetListIds.Add(row.Field<string>("Name"));
                }
            }
            return targetListIds.Count == 0 ? string.Empty : targetListIds[0];
        }

        /// <summary>
        /// Returns the header text that GetGeneSymbolPos searches for, without the leading '#' that
        /// the table column name carries.
        /// </summary>
        public string GetGeneSymbol()
        {
            return "ASV";
        }


        /// <summary>
        /// Builds a column header from a base name and a type; for example, ("S1", CLR) gives
        /// "S1_CLR" and ("S1", effSize) gives "S1_es".
        /// </summary>
        public virtual string GetHeaderName(string name, HEADERTYPE type)
        {
            if (type == HEADERTYPE.Taxonomy)
            {
                return name + "_Taxon";
            }
            else if (type == HEADERTYPE.RelativeAboundance)
            {
                return name + "_RA";
            }
            else if (type == HEADERTYPE.FeatureCount)
            {
                return name + "_FC";
            }
            else if (type == HEADERTYPE.CLR)
            {
                return name + "_CLR";
            }
            else if (type == HEADERTYPE.effSize)
            {
                return name + "_es";
            }
            else if (type == HEADERTYPE.Ancom)
            {
                return name + "_ancom";
            }
            else
                return "";
        }
    }
}
