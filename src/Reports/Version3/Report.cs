/*
 * Report is the abstract base that loads, filters and saves a version-3 report table.
 * GenerateReportData builds the table once from JSON stored in ReportInfo properties and loads the
 * gene groups into geneGroupDict; ApplyChangedReportData writes both back in the same layout. The
 * ID filters run an expression through DataTable.Select, collect PrimaryKey values, and may
 * intersect them with the selected gene groups. They then call FilterWithKey, FilterNoData or
 * FilterAllData, and some also record the IDs in UserInfo. The taxonomy filters sum target columns
 * per taxon into the shared dtAll table and select taxa from it. GenerateReportData must run
 * before any method that reads table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MySql.Data.MySqlClient;
using Syncfusion.UI.Xaml.Grid;
using System.Windows.Forms;
using System.Windows;
using System.Windows.Documents;
using Xceed.Wpf.Toolkit;
using System.Windows.Controls;
using Newtonsoft.Json;

namespace ExcelAddIn1.Reports.Version3
{
    /// <summary>
    /// 사용자가 주로 사용하게 되는 하나의 레포트 화면을 구성한다.
    /// </summary>
    public abstract class Report : BaseReport_meta
    {
        #region < Controller >

        /// <summary>
        /// These are the names of the gene groups currently held in geneGroupDict.
        /// </summary>
        public override List<string> QuickGos { get => geneGroupDict.Keys.ToList(); }
        /// <summary>
        /// Shared by both taxonomy filters. It holds the per-taxon sums from the most recent call
        /// that built it.
        /// </summary>
        public DataTable dtAll = new DataTable();
        
        public Report(ReportInfo ri)
            : base(ri)
        {
            
        }

        public override DataTable GenerateReportData()
        {
            // Once the table exists it is returned as is; Info is not read again and
            // isOpenSuccessed is left as it was.
            if (table != null)
                return table;
            else
            {
                compareList = JsonConvert.DeserializeObject<List<string>>(Info.SampleList);
                geneGroupList = JsonConvert.DeserializeObject<List<string>>(Info.GeneGroupList);
                compareGroupList = JsonConvert.DeserializeObject<List<string>>(Info.GeneGroupCompareList);

                // DataHeaders lists the column names, and each column's values are stored as a
                // JSON list under that column's own name.
                List<string> data = JsonConvert.DeserializeObject<List<string>>(Info.GetProperties("DataHeaders"));

                Dictionary<string, List<object>> ds = new Dictionary<string, List<object>>();
                foreach (string s in data)
                {
                    ds.Add(s, JsonConvert.DeserializeObject<List<object>>(Info.GetProperties(s)));
                }
                table = DictionaryToDataTable.ConvertTo(ds, "DataTable", false);

                // 유전자 그룹 초기화
                geneGroupList = JsonConvert.DeserializeObject<List<string>>(Info.GeneGroupList);
                // A null group list becomes empty so the loop below runs zero times.
                if (geneGroupList == null) 
                    geneGroupList = new List<string>();
                foreach (string t in geneGroupList)
                {
                    string groupJson = Info.GetProperties(t);
                    if (!String.IsNullOrEmpty(groupJson))
                    {
                        // A group whose JSON fails to deserialize, or whose name is already in
                        // geneGroupDict, is reported in a message box and skipped. The remaining
                        // groups still load.
                        try
                        {
                            var result = JsonConvert.DeserializeObject<GeneGroupInfo_meta>(groupJson);
                            geneGroupDict.Add(t, result);
                        }
                        catch (Exception e)
                        {
                            System.Windows.Forms.MessageBox.Show(e.ToString());
                        }
                    }
                }
                // This is set only after both the table and the groups have loaded.
                this.isOpenSuccessed = true;
                return table;
            }
        }

        public override void ApplyChangedReportData()
        {
            // The group names are written to the sheet through ExcelUtils, while each group's data
            // and the table are written through ri.
            ExcelUtils.SetProperties(this.Sheet, "GeneGroupList", JsonConvert.SerializeObject(geneGroupDict.Keys));

            foreach (KeyValuePair<string, GeneGroupInfo_meta> t in geneGroupDict)
            {
                this.ri.SetProperties(t.Key, JsonConvert.SerializeObject(t.Value));
            }
            Dictionary<string, List<object>> columnValues = new Dictionary<string, List<object>>();
            // This mirrors the loading layout: a DataHeaders list of column names plus one JSON
            // list per column, with values in row order.
            columnValues.Add("DataHeaders", table.Columns.Cast<DataColumn>().Select(s => (object)s.ColumnName).ToList());
            foreach (DataColumn column in table.Columns)
            {
                columnValues.Add(column.ColumnName, table.Rows.OfType<DataRow>().Select(s => s.Field<object>(column)).ToList());
            }
            ri.SetProperties("DataHeaders", JsonConvert.SerializeObject(columnValues["DataHeaders"]));
            foreach (string item in columnValues["DataHeaders"])
            {
                ri.SetProperties(item, JsonConvert.SerializeObject(columnValues[item]));
            }
        }


        public override bool AddGeneGroup(string groupName, GeneGroupInfo_meta data)
        {
            // A duplicate name leaves the existing group untouched and returns false. New groups
            // are stored only when ApplyChangedReportData runs.
            if (geneGroupDict.ContainsKey(groupName))
            {
                return false;
            }
            else
            {
                geneGroupDict.Add(groupName, data);

                return true;
            }
        }

        /// <summary>
        /// The fold-change test of a sample against the feature count cutoffs. Not an override of
        /// GetSignificantExpression: a report type overrides that with its own test (MetaGenome:
        /// relative abundance), while Update filters by fold change.
        /// </summary>
        protected String GetFeatureExpression(String sample, float upfold, float dnfold, FeatureType featureType)
        {
            String result = String.Empty;

            if (featureType == FeatureType.Both)
            {
                // Example: sample S with up 2 and down 0.5 under Both gives "(([S_FC] > 2OR[S_FC]
                // < 0.5)) AND [S_FC] <> 0".
                result += "([" + sample + "_FC] > " + upfold.ToString() + "OR[" + sample + "_FC] < " + dnfold.ToString() + ")";
            }
            else if (featureType == FeatureType.Up)
            {
                result += "([" + sample + "_FC] > " + upfold.ToString() + ")";
            }
            else if (featureType == FeatureType.Dn)
            {
                result += "([" + sample + "_FC] < " + dnfold.ToString() + ")";
            }
            return "(" + result + ") AND [" + sample + "_FC] <> 0";
        }

        public override String GetGOFilterExpression(List<String> goList, FilterType type)
        {
            String expression = String.Empty;
            int size = goList.Count;
            for (int i = 0; i < size; i++)
            {
                if (i == 0)
                {
                    // Each group column matches when it holds 'O'. The FilterType name is used as
                    // the joining operator, so its member names must read as Select operators. An
                    // empty goList yields "()".
                    expression += "[" + goList[i] + "] = 'O'";
                }
                else
                {
                    expression += " " + type.ToString() + " ";
                    expression += "[" + goList[i] + "] = 'O'";
                }
            }
            return "(" + expression + ")";
        }

        public override void Update(FeatureType featureType = FeatureType.Both)
        {
            List<String> resultIDs = new List<String>();
            DataRow[] rows = null;

            try
            {
                String expression = String.Empty;

                // Only the first selected sample is tested.
                if (this.SelectedSampleCount > 0)
                {
                    if (!String.IsNullOrEmpty(expression))
                        expression += " AND ";
                    expression += this.GetFeatureExpression(this.selectSampleList[0], this.UPFeatureCount, this.DNFeatureCount, featureType);
                }
                // With groups selected but no sample, the expression stays empty, Select("")
                // returns every row, and group membership alone decides.
                if (this.SelectedGeneGroupCount != 0 || this.SelectedSampleCount != 0)
                {
                    rows = base.table.Select(expression);
                    for (int i = 0; i < rows.Length; i++)
                    {
                        resultIDs.Add(rows[i][this.PrimaryKey] as String);
                    }
                    if (this.SelectedGeneGroupCount != 0)
                    {
                        // If the group lookup returns null, resultIDs becomes null. Then
                        // "null?.Count > 0" is false and the view shows no data.
                        resultIDs = GetGeneListWithSelectGeneGroup(this.GeneGroupFilterType)?.Intersect(resultIDs).ToList();
                    }
                    if (resultIDs?.Count > 0)
                    {
                        FilterWithKey(resultIDs.ToArray(), true);
                    }
                    else
                    {
                        FilterNoData(true);
                    }
                }
                else
                {
                    // With neither samples nor groups selected, all data is shown.
                    FilterAllData(true);
                }
            }
            catch (Exception exception)
            {
                // Any exception, such as an expression naming a missing column, is shown in a
                // message box instead of propagating.
                System.Windows.Forms.MessageBox.Show(exception.ToString());
            }
        }
        
        public override void Filter(string expression)
        {
            List<String> resultIDs = new List<String>();
            DataRow[] rows = null;

            rows = base.table.Select(expression);
            for (int i = 0; i < rows.Length; i++)
            {
                resultIDs.Add(rows[i][this.PrimaryKey] as String);
            }

            if (this.SelectedGeneGroupCount != 0)
            {
                resultIDs = GetGeneListWithSelectGeneGroup(this.GeneGroupFilterType)?.Intersect(resultIDs).ToList();
            }

            if (resultIDs?.Count > 0)
            {
                // FindIDS is updated in both branches, so it is empty, or null, when nothing
                // matched.
                this.UserInfo.FindIDS = resultIDs;
                FilterWithKey(resultIDs.ToArray(), true);
            }
            else
            {
                this.UserInfo.FindIDS = resultIDs;
                FilterNoData(true);
            }
        }

        public override void FilterClear(string expression,string taxonomy, List<string> targetList)
        {
            List<String> findTaxon = new List<String>();
            DataRow[] rows = null;
            // dtAll is emptied first, so an empty target list leaves it without rows or columns.
            dtAll.Clear();
            dtAll.Reset();

            String taxon = taxonomy + "_Taxon";
            if (targetList.Count == 0)
            {
                // An empty target list only turns off the current report sheet's AutoFilter; no
                // taxon filter is applied.
                Globals.ExDEGAAddIn.CurrentReport.Sheet.AutoFilterMode = false;
            }

            else if(targetList.Count >= 1)
            {
                String target = targetList.FirstOrDefault();
                DataTable dt = table.DefaultView.ToTable(false, new string[] { taxon, target });
                // The clone retypes the columns to string and decimal, and ImportRow converts each
                // value into those types so the sums below run on decimals.
                var dtCloned = dt.Clone();
                dtCloned.Columns[0].DataType = typeof(String);
                dtCloned.Columns[1].DataType = typeof(decimal);
                foreach (DataRow row in dt.Rows)
                {
                    dtCloned.ImportRow(row);
                }
                // Rows are grouped by taxon in order of first appearance and each target is
                // summed. The "." taxon keeps an empty row. An empty table gives an empty
                // sequence, on which CopyToDataTable throws.
                var newtable = dtCloned.AsEnumerable()
                .GroupBy(r => r.Field<string>(taxon))
                .Select(g =>
                {
                    var row = dt.NewRow();
                    if (!g.Key.Equals("."))
                    {
                        row[taxon] = g.Key;
                        row[target] = g.Sum(r => r.Field<decimal>(target));
                    }
                    return row;
                }).CopyToDataTable();
                dtAll = newtable;

                // The loop covers the first target again, but MergeData skips any column dtAll
                // already has.
                targetList.ForEach((t) =>
                {
                    dt = table.DefaultView.ToTable(false, new string[] { taxon, t });
                    dtCloned = dt.Clone();
                    dtCloned.Columns[0].DataType = typeof(String);
                    dtCloned.Columns[1].DataType = typeof(decimal);
                    foreach (DataRow row in dt.Rows)
                    {
                        dtCloned.ImportRow(row);
                    }
                    newtable = dtCloned.AsEnumerable()
                   .GroupBy(r => r.Field<string>(taxon))
                   .Select(g =>
                   {
                       var row = dt.NewRow();
                       if (!g.Key.Equals("."))
                       {
                           row[taxon] = g.Key;
                           row[t] = g.Sum(r => r.Field<decimal>(t));
                       }
                       return row;
                   }).CopyToDataTable();
                    MergeData(dtAll, newtable, t);
                });
            }

            
            if (targetList.Count != 0)
            {
                rows = dtAll.Select(expression);
                for (int i = 0; i < rows.Length; i++)
                {
                    findTaxon.Add(rows[i][taxon] as String);
                }

                if (findTaxon?.Count > 0)
                {
                    this.UserInfo.FindTaxon = findTaxon;
                    FilterWithTaxon(taxonomy, findTaxon.ToArray(), true);
                }
                else
                {
                    this.UserInfo.FindTaxon = findTaxon;
                    FilterNoData(true);
                }
            }
        }

        /// <summary>
        /// MergeData adds a missing column and copies values by row index, so both tables must list
        /// taxa in the same order. Tables grouped from the same source in the same way do. A column
        /// already present is left unchanged.
        /// </summary>
        public DataTable MergeData(DataTable dtFirst, DataTable dtSecond, String columnname)
        {
            if (!dtFirst.Columns.Contains(columnname))
            {
                dtFirst.Columns.Add(columnname, dtSecond.Columns[columnname].DataType);
                for (int i = 0; i < dtFirst.Rows.Count; i++)
                {
                    dtFirst.Rows[i][columnname] = dtSecond.Rows[i][columnname];
                }
            }
            return dtFirst;
        }

        public override void Filter(string expression, string taxonomy, List<string> targetList)
        {
            List<String> resultIDs = new List<String>();
            List<String> findTaxon = new List<String>();
            DataRow[] rows = null;


            String taxon = taxonomy + "_Taxon";

            // The first target replaces dtAll, as in FilterClear, and any further targets are
            // merged into it.
            if (targetList.Count > 0)
            {
                // With an empty target list, dtAll keeps the table from the previous call, and the
                // expression below runs against it.
                String target = targetList.FirstOrDefault();
                DataTable dt = table.DefaultView.ToTable(false, new string[] { taxon, target });

                var dtCloned = dt.Clone();
                dtCloned.Columns[0].DataType = typeof(string);
                dtCloned.Columns[1].DataType = typeof(decimal);
                foreach (DataRow row in dt.Rows)
                {
                    dtCloned.ImportRow(row);
                }

                var newtable = dtCloned.AsEnumerable()
                    .GroupBy(r => r.Field<string>(taxon))
                    .Select(g =>
                    {
                        var row = dt.NewRow();
                        if (!g.Key.Equals("."))
                        {
                            row[taxon] = g.Key;
                            row[target] = g.Sum(r => r.Field<decimal>(target));
                        }
                        return row;
                    }).CopyToDataTable();

                dtAll = newtable;
            }
            // Extra targets are merged only when there is more than one, and the first target is
            // again skipped by MergeData.
            if (targetList.Count > 1)
            {
                targetList.ForEach(t =>
                {
                    DataTable dt = table.DefaultView.ToTable(false, new string[] { taxon, t });


                    var dtCloned = dt.Clone();
                    dtCloned.Columns[0].DataType = typeof(string);
                    dtCloned.Columns[1].DataType = typeof(decimal);
                    foreach (DataRow row in dt.Rows)
                    {
                        dtCloned.ImportRow(row);
                    }

                    var newtable = dtCloned.AsEnumerable()
                        .GroupBy(r => r.Field<string>(taxon))
                        .Select(g =>
                        {
                            var row = dt.NewRow();
                            if (!g.Key.Equals("."))
                            {
                                row[taxon] = g.Key;
                                row[t] = g.Sum(r => r.Field<decimal>(t));
                            }

                            return row;
                        }).CopyToDataTable();
                    MergeData(dtAll, newtable, t);
                });
            }
            // The expression refers to aggregated columns, for example "[S1] > 100", and the
            // selected taxon names go to FilterWithTaxon.
            rows = dtAll.Select(expression);
            for (int i = 0; i < rows.Length; i++)
            {
                findTaxon.Add(rows[i][taxon] as String);
            }
            if (this.SelectedGeneGroupCount != 0)
            {
                resultIDs = GetGeneListWithSelectGeneGroup(this.GeneGroupFilterType)?.Intersect(resultIDs).ToList();
            }
            if (findTaxon?.Count > 0)
            {
                // FindTaxon is updated in both branches, so it is empty when no taxon matched.
                this.UserInfo.FindTaxon = findTaxon;
                FilterWithTaxon(taxonomy, findTaxon.ToArray(), true);
            }
            else
            {
                this.UserInfo.FindTaxon = findTaxon;
                FilterNoData(true);
            }
        }
        #endregion
    }
}
