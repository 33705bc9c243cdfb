/*
 * MetaGenome answers the add-in's filter, GO, Venn and gene-graph queries by building
 * DataTable.Select expression strings over the inherited table and returning the matching ID
 * values. Column names are a sample or group name plus a suffix: _RA, _AVRA, _W, _FC, _FC_Log2 or
 * _Avg_NRC_Log2. GO and Venn lists are intersected with gene-group lists from the base class. The
 * gene-graph methods find one row by ID with a linear scan and join per-sample values into
 * comma-separated strings. The GO expression methods throw, and the updater refuses every update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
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
    /// Apart from the two public overrides, every interface member is implemented explicitly, so
    /// callers reach them only through a reference typed as that interface.
    /// </summary>
    public class MetaGenome : Report,
        IReportInfo_meta,
        IReportController,
        IReportGOGraph,
        IReportGeneGraph,
        IReportVennController_3,
        IReportVennController,
        IReportUpdater
        
    {
        public MetaGenome(ReportInfo ri)
            : base(ri)
        {
            // Every result list and row lookup in this class reads this column, so ID-based
            // filters and the gene graph match against its values.
            PrimaryKey = "ID";
        }

        // IReportInfo_meta
        #region < IReportInfo_meta >
        string IReportInfo_meta.Taxon_Title_Values { 
            get => "Taxonomy"; }
        /// <summary>
        /// The default indexes run 2 through 7, one for each title, in the order the titles are
        /// declared.
        /// </summary>
        int IReportInfo_meta.Default_Taxon_Index { get => 2; }
        string IReportInfo_meta.FC_Title_Values
        {
            get => "Feature Count";
        }
        int IReportInfo_meta.Default_FC_Index { get => 3; }
        string IReportInfo_meta.RA_Title_Values
        {
            get => "Relative Aboundance";
        }
        int IReportInfo_meta.Default_RA_Index => 4;
        string IReportInfo_meta.CLR_Title_Values
        {
            get => "CLR";
        }
        int IReportInfo_meta.Default_CLR_Index => 5;
        string IReportInfo_meta.eff_Title_Values
        {
            get => "eff_size";
        }
        int IReportInfo_meta.Default_eff_Index => 6;
        string IReportInfo_meta.Ancom_Title_Values
        {
            get => "Ancom";
        }
        int IReportInfo_meta.Default_Ancom_Index => 7;
        string IReportInfo_meta.GeneGraphTitle { get => "Selected Gene Plot (ID input)"; }
        #endregion

        // IReportController
        #region < IReportController >
        public override string GetSignificantExpression(string sample, float RelativeAbundance, float w, FeatureType featureType)
        {
            string expression = string.Empty;

            // Both tests the per-sample _RA column; any other feature type tests the group-average
            // _AVRA column. For sample "A" and relative abundance 0.5, Both gives "([A_RA] >=
            // 0.5)". The w argument is not used.
            if (featureType == FeatureType.Both)
            {
                expression += "([" + sample + "_RA] >= " + RelativeAbundance.ToString() + ")";
                return expression;
            }
            else
            {
                expression += "([" + sample + "_AVRA] >= " + RelativeAbundance.ToString() + ")";
                return expression;
            }
        }
        public override String GetSignificantExpressions(String sample, float RelativeAbundance, float w, FeatureType featureType)
        {
            String expression = String.Empty;

            if (sample.Equals("All"))
            {
                // The group list comes from the add-in's current report, not from this instance.
                List<String> geneGroups = Globals.ExDEGAAddIn.CurrentReport.geneGroupList;

                if (featureType == FeatureType.Both)
                {
                    // Example: groups G1 and G2, relative abundance 1 and w 2 produce "([G1_AVRA]
                    // >= 1AND[G2_AVRA] >= 1AND[All_W] >= 2)".
                    geneGroups.ForEach((t) =>
                    {
                        expression += "[" + t + "_AVRA] >= " + RelativeAbundance.ToString() + "AND";
                    });

                    expression += "[" + sample + "_W] >= " + w.ToString();
                    return "(" + expression + ")";
                }
                else
                {
                    geneGroups.ForEach((t) =>
                    {
                        // Each group term opens a parenthesis, and one ")" per group follows
                        // the "_W" test.
                        expression += "([" + t + "_AVRA] >= " + RelativeAbundance.ToString() + "AND";
                    });
                    expression += "[" + sample + "_W] >=" + w.ToString() + new String(')', geneGroups.Count);
                    return "(" + expression + ")";
                }
            }
            else
            {
                // Any other sample is a pair such as "A / B". The trimmed halves name the two
                // _AVRA columns, and the unsplit string names the _W column. A sample without '/'
                // has no s[1] and throws IndexOutOfRangeException. Both branches build the same
                // string, for example "(([A_AVRA] >= 1AND[B_AVRA] >= 1AND[A / B_W] >= 2))".
                String[] s = sample.Split('/');
                if (featureType == FeatureType.Both)
                {
                    expression += "([" + s[0].Trim() + "_AVRA] >= " + RelativeAbundance.ToString() + "AND[" + s[1].Trim() + "_AVRA] >= " + RelativeAbundance.ToString() + "AND[" + sample + "_W] >= " + w.ToString() + ")";
                    return "(" + expression + ")";
                }
                else
                {
                    expression += "([" + s[0].Trim() + "_AVRA] >= " + RelativeAbundance.ToString() + "AND[" + s[1].Trim() + "_AVRA] >= " + RelativeAbundance.ToString() + "AND[" + sample + "_W] >= " + w.ToString() + ")";
                    return "(" + expression + ")";
                }
            }
        }
        #endregion
        
        // IReportGOGraph
        #region < IReportGOGraph >

        string IReportGOGraph.GetTotalExpression(string go = "")
        {
            // This report has no GO expression strings and answers GO queries only through the
            // list-returning members below.
            throw new NotSupportedException();
        }
        string IReportGOGraph.GetUpExpression(string sample, float p1, float p2, float p3, string go)
        {
            throw new NotSupportedException();
        }

        string IReportGOGraph.GetDnExpression(string sample, float p1, float p2, float p3, string go)
        {
            throw new NotSupportedException();
        }

        List<String> IReportGOGraph.GetTotalWithGeneSymbol(string go)
        {
            // The total list is the result of GetGeneListWithGeneGroup for the given group,
            // unchanged.
            return GetGeneListWithGeneGroup(go);
            
        }
        List<String> IReportGOGraph.GetUpWithGeneSymbol(string sample, string go, Hashtable options)
        {
            String expression = String.Empty;

            // A row counts as up when its _FC exceeds UPFeatureCount and is not zero. The options
            // argument is not read.
            float upCutoff = this.UPFeatureCount;
            expression += "[" + sample + "_FC] > " + upCutoff.ToString();
            expression += " AND [" + sample + "_FC] <> 0";

            List<String> result = new List<string>();
            DataRow[] rows = base.table.Select(expression);

            for (int i = 0; i < rows.Length; i++)
            {
                // The 'as' cast yields null for any ID that is not stored as a string.
                result.Add(rows[i][this.PrimaryKey] as String);
            }
            // Intersect keeps the order of the matched rows and drops duplicate IDs.
            result = result.Intersect(GetGeneListWithGeneGroup(go)).ToList();

            return result;
        }
        List<String> IReportGOGraph.GetDnWithGeneSymbol(string sample, string go, Hashtable options)
        {
            String expression = String.Empty;

            float downCutoff = this.DNFeatureCount;
            expression += "[" + sample + "_FC] < " + downCutoff.ToString();
            // The nonzero clause drops rows with no change even when the cutoff is positive: with
            // DNFeatureCount 0.5, an _FC of 0 passes the first clause but is removed here.
            expression += " AND [" + sample + "_FC] <> 0";

            List<String> result = new List<string>();
            DataRow[] rows = base.table.Select(expression);

            for (int i = 0; i < rows.Length; i++)
            {
                result.Add(rows[i][this.PrimaryKey] as String);
            }
            result = result.Intersect(GetGeneListWithGeneGroup(go)).ToList();

            return result;
        }
        #endregion

        // IReportVennController
        #region < IReportVennController_3 >
        List<String> IReportVennController_3.GetUp(string sample, bool ifGroup, List<string> ids, FilterType type, Hashtable options = null)
        {
            String expression = String.Empty;
            // options must hold a boxed float under "RelativeAbundance". Null options or a missing
            // key throws NullReferenceException, and a boxed double throws InvalidCastException.
            float sliderValue = (float)options["RelativeAbundance"];
            // The group flag chooses the group-average _AVRA column over the per-sample _RA
            // column. The comparison is a strict >, where GetSignificantExpression uses >=.
            if (ifGroup)
            {
                expression += "[" + sample + "_AVRA] > " + sliderValue.ToString();
            }
            else
            {
                expression += "[" + sample + "_RA] > " + sliderValue.ToString();
            }

            List<String> result = new List<string>();
            DataRow[] rows = base.table.Select(expression);

            

            for (int i = 0; i < rows.Length; i++)
            {
                result.Add(rows[i][this.PrimaryKey] as String);
            }
            // An empty ids list skips the group filter; otherwise only IDs in the selected groups,
            // combined by type, remain.
            if (ids.Count > 0)
            {
                result = result.Intersect(GetGeneListWithSelectGeneGroup(ids, type)).ToList();
            }
            return result;
        }
        List<String> IReportVennController_3.GetDn(string sample, List<string> ids, FilterType type, Hashtable options = null)
        {
            String expression = String.Empty;
            // The down side reads a separate "FeatureCount(Log2)" option and compares the _FC_Log2
            // column, excluding rows whose raw _FC is zero.
            float sliderValue = (float)options["FeatureCount(Log2)"];
            expression = "[" + sample + "_FC_Log2] < " + sliderValue.ToString();
            expression += " AND [" + sample + "_FC] <> 0";
           

            
            List<String> result = new List<string>();
            DataRow[] rows = base.table.Select(expression);

            for (int i = 0; i < rows.Length; i++)
            {
                result.Add(rows[i][this.PrimaryKey] as String);
            }
            if (ids.Count > 0)
            {
                result = result.Intersect(GetGeneListWithSelectGeneGroup(ids, type)).ToList();
            }
            
            return result;
        }
        #endregion

        // IReportGeneGraph
        #region < IReportGeneGraph >
        Dictionary<string, string> IReportGeneGraph.AxisYTitle
        {
            get
            {
                // A new dictionary is built on each read, keyed by chart name.
                Dictionary<string, string> result = new Dictionary<string, string>();
                result.Add("Chart1", "Average of Normalized RC (log2)");
                result.Add("Chart2", "Fold Change (log2)");
                return result;
            }

        }
        string IReportGeneGraph.GetFoldchange(string key)
        {
            string temp;
            // Int32.MinValue marks "not found". The scan stops at the first row whose ID equals
            // the key under ordinal string comparison.
            int rowIndex = Int32.MinValue;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                temp = table.Rows[i][this.PrimaryKey] as String;

                if (temp == key)
                {
                    rowIndex = i;
                    break;
                }
            }

            if (rowIndex >= 0)
            {
                DataRow row = table.Rows[rowIndex];
                List<float> result = new List<float>();
                foreach (String s in this.compareList)
                {
                    // The _FC columns must hold doubles, because the unboxing cast throws
                    // InvalidCastException for any other stored type. Example: compareList [S1,
                    // S2] with fold changes 1.5 and -0.25 returns "1.5,-0.25".
                    float fc = (float)(double)row[s + "_FC"];
                    result.Add(fc);
                }
                return String.Join(",", result.ToArray());
            }
            // An unknown key returns an empty string rather than throwing.
            return String.Empty;
        }
        string IReportGeneGraph.GetExpressionValue(string key)
        {
            string temp;
            int rowIndex = Int32.MinValue;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                temp = table.Rows[i][this.PrimaryKey] as String;

                if (temp == key)
                {
                    rowIndex = i;
                    break;
                }
            }

            if (rowIndex >= 0)
            {
                DataRow row = table.Rows[rowIndex];


                // Each comparison contributes its control and external names. Distinct keeps the
                // first occurrence in order, so comparisons T1 against C and T2 against C give [C,
                // T1, T2].
                List<String> grp = new List<String>();
                foreach (String s in compareList)
                {
                    String control = GetControlName(s);
                    String external = GetExternalName(s);
                    grp.Add(control);
                    grp.Add(external);
                }
                grp = grp.Distinct().ToList();
                List<String> result = new List<String>();

                foreach (String s in grp)
                {
                    // Each entry is "name|value", so the result reads like "C|3.2,T1|4.1". Every
                    // name needs a double-typed _Avg_NRC_Log2 column.
                    double value = (double)row[s + "_Avg_NRC_Log2"];
                    result.Add(s + "|" + value.ToString());
                }
                return String.Join(",", result.ToArray());
            }
            return String.Empty;
        }
        /// <summary>
        /// The message embeds the primary key column name in brackets, here "[ID]".
        /// </summary>
        string IReportGeneGraph.ErrorMessage { get => "[" + this.PrimaryKey + "] 값을 사용해야 합니다."; }
        #endregion

        // IReportUpdater
        #region < IReportUpdater >
        bool IReportUpdater.IsUpdateable()
        {
            // Both updater members do nothing and return false.
            return false;
        }
        bool IReportUpdater.UpdateReport()
        {
            return false;
        }
        #endregion

    }
}
