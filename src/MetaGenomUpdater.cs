/*
 * Turns a metagenome report sheet into stored report metadata. Make checks the sheet's header set
 * and picks up the optional QuickGo sheet. GenerateReportData then builds a table for the second
 * sample group, and Make writes that table, the sample list and the GO IDs onto the report sheet
 * as JSON properties. The QuickGo sheet is deleted last, after its IDs and flags have been copied.
 */
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DataTable = System.Data.DataTable;

namespace ExcelAddIn1
{
    public class MetaGenomUpdater : ReportUpdater
    {
        public static string Title = "MetaGenome Report";

        public MetaGenomUpdater(BaseReport_meta report)
        {
            this.report = report;
            oReportSheet = report.Sheet;
        }

        public bool Make()
        {
            string[] check20200215 = new string[] { "#ASV", "Taxonomy", "Relative Aboundance", "Feature Count", "CLR", "eff_size", "Ancom"};
            string[] check20190823 = new string[] { "#ASV", "Taxonomy", "Relative Aboundance", "Feature Count", "CLR", "eff_size", "Ancom" };

            // headers is the field that GenerateReportData indexes into, so it must be set first;
            // a sheet that matches neither set returns false before anything is written.
            if (IsReportCheck(oReportSheet, check20200215))
                headers = check20200215;
            else if (IsReportCheck(oReportSheet, check20190823))
                headers = check20190823;
            else
                return false;

            oGOSheet = ExcelUtils.GetWorkSheetByID(report.Info.Workbook, "QuickGo");
            if (oGOSheet != null)
            {
                oGOSheet.Visible = XlSheetVisibility.xlSheetVisible;
                quickGo = new DataSheet(oGOSheet);
            }

            // 정보수집
            List<string> treat1 = GetSampleNames(oReportSheet, 1);
            List<string> treat2 = GetSampleNames(oReportSheet, 2);
            List<string> treat3 = GetSampleNames(oReportSheet, 3);

            List<string> goIds = new List<string>();
            // Without a QuickGo sheet goIds stays empty, so GoList is stored as an empty JSON
            // array rather than null.
            if (quickGo != null)
            {
                goIds = new List<string>(quickGo.QuickGos);
            }
            // Only the second sample group feeds the table and SampleList; a null table stops Make
            // before any property is written.
            DataTable oDataTable = GenerateReportData(treat2);
            if (oDataTable == null)
                return false;

            // 리포트 기입

            ExcelUtils.SetProperties(oReportSheet, "Company", "lordalor");
            ExcelUtils.SetProperties(oReportSheet, "Version", LastUpdateVersion);
            ExcelUtils.SetProperties(oReportSheet, "SheetID", "Report");
            ExcelUtils.SetProperties(oReportSheet, "ReportType", "RNA");
            ExcelUtils.SetProperties(oReportSheet, "AnalysisType", "Single");

            ExcelUtils.SetProperties(oReportSheet, "SampleList", JsonConvert.SerializeObject(treat2));
            ExcelUtils.SetProperties(oReportSheet, "GoList", JsonConvert.SerializeObject(goIds));
            ExcelUtils.SetProperties(oReportSheet, "DataTable", JsonConvert.SerializeObject(oDataTable));

            // for nomalized RC foldchange column color
            ExcelUtils.SetProperties(oReportSheet, "Foldchange", "1");
            ExcelUtils.SetProperties(oReportSheet, "NormalizedRC", "1");
            ExcelUtils.SetProperties(oReportSheet, "p-value", "1");

            ExcelUtils.DelProperties(oReportSheet, "Samples");

            // remove qyickgo sheet
            if (oGOSheet != null)
            {
                // Deleting last keeps the sheet available for every read above; quickGo is not
                // used again afterwards.
                oGOSheet.Delete();
            }

            return true;
        }

        /// <summary>
        /// Builds one row per key from headers[0], with columns in a fixed order. For samples A and
        /// B the columns are #ASV, A_FC, A_FC_Log2, B_FC, B_FC_Log2, A_NRC_Log2, B_NRC_Log2, then
        /// one text column per QuickGo ID.
        /// </summary>
        private DataTable GenerateReportData(List<string> sampleList)
        {
            DataTable Table = new DataTable();
            DataColumn Column;
            DataRow Row;

            // 테이블 생성
            Column = new DataColumn();
            Column.DataType = System.Type.GetType("System.String");
            Column.ColumnName = "#ASV";
            Table.Columns.Add(Column);

            // Column names must be unique: a repeated sample name, or a GO ID equal to another
            // column name, throws outside the try and reaches Make's caller.
            foreach (string oName in sampleList)
            {
                Column = new DataColumn();
                Column.DataType = System.Type.GetType("System.Decimal");
                Column.ColumnName = oName + "_FC";
                Table.Columns.Add(Column);

                Column = new DataColumn();
                Column.DataType = System.Type.GetType("System.Decimal");
                Column.ColumnName = oName + "_FC_Log2";
                Table.Columns.Add(Column);
            }

            foreach (string oName in sampleList)
            {
                Column = new DataColumn();
                Column.DataType = System.Type.GetType("System.Decimal");
                Column.ColumnName = oName + "_NRC_Log2";
                Table.Columns.Add(Column);
            }

            if (quickGo != null)
            {
                foreach (string go in quickGo.QuickGos)
                {
                    Column = new DataColumn();
                    Column.DataType = System.Type.GetType("System.String");
                    Column.ColumnName = go;
                    Table.Columns.Add(Column);
                }
            }

            // 테이블 데이터 생성
            List<string> keyList = GetKeyData(headers[0], false);
            Dictionary<string, float[]> floatValuesFC = new Dictionary<string, float[]>();
            Dictionary<string, float[]> floatValuesNRC = new Dictionary<string, float[]>();
            Dictionary<string, string[]> strGosValues = new Dictionary<string, string[]>();

            foreach (string oSample in sampleList)
            {
                floatValuesFC.Add(oSample + "_FC", GetKeyData<float>(headers[3], oSample).ToArray());
            }

            foreach (string oSample in sampleList)
            {
                // These values come from headers[2] and are stored as read; no logarithm is taken
                // for them.
                floatValuesNRC.Add(oSample + "_NRC_Log2", GetKeyData<float>(headers[2], oSample).ToArray());
            }

            if (quickGo != null)
            {
                foreach (string go in quickGo.QuickGos)
                {
                    strGosValues.Add(go, GetQuickGOFlags(go).ToArray());
                }
            }

            try
            {
                // 테이블에 데이터 기입.
                for (int i = 0; i < keyList.Count; i++)
                {
                    Row = Table.NewRow();
                    Row["#ASV"] = keyList[i];
                    
                    foreach (string oSample in sampleList)
                    {
                        // An array shorter than keyList throws here, which also ends in the catch.
                        Row[oSample + "_FC"] = floatValuesFC[oSample + "_FC"][i];
                        // An FC of 8 stores 3. An FC of 0 or below gives -Infinity or NaN, which a
                        // Decimal column cannot hold, so the assignment throws.
                        Row[oSample + "_FC_Log2"] = (float)Math.Log(floatValuesFC[oSample + "_FC"][i], 2);
                    }

                    foreach (string oSample in sampleList)
                    {
                        Row[oSample + "_NRC_Log2"] = floatValuesNRC[oSample + "_NRC_Log2"][i];
                    }

                    if (quickGo != null)
                    {
                        foreach (string go in quickGo.QuickGos)
                        {
                            Row[go] = strGosValues[go][i];
                        }
                    }

                    Table.Rows.Add(Row);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
                // One failing row discards the whole table, and Make returns false.
                return null;
            }

            return Table;
        }
    }
}
