/*
 * Fills a Venn model's regions from a report that implements IReportVennController_2; any other
 * report changes nothing. For each sample, up and down gene keys are selected with the
 * controller's expressions and stored in a RegionData under the next letter A to D. When the
 * shared static GeneGroupList holds groups, a GO filter expression is placed in front of each
 * query. For two to four samples, the per-sample sets are then combined with RegionData's * and -
 * operators into one entry per letter combination, and the single letters are overwritten last.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ExcelAddIn1.Models.Version2
{
    public class VennDiagramModel : BaseVennDiagramModel
    {
        public override void Make(BaseReport_meta report, string[] samples, bool ifGroup, float upfv_log2, float dnfv_log2, float normalizedRC, float pValue = float.NaN)
        {
            if (report is IReportVennController_2)
            {
                IReportVennController_2 controller = (report as IReportVennController_2);
                // Only sampleNames is reset here; regionList keeps whatever earlier calls added.
                sampleNames = new List<string>(samples);
                DataTable table = controller.GetDataTable();

                int count = 0;
                // Four letters cap the sample count; a fifth sample throws
                // IndexOutOfRangeException at alphas[count++].
                string[] alphas = new string[] { "A", "B", "C", "D" };
                string value = string.Empty;
                DataRow[] rows;

                RegionData item = null;
                //여기서 샘플에 해당하는 Of Gene를 불러 옴.
                foreach (string sample in sampleNames)
                {
                    item = new RegionData(sample);


                    string expression = string.Empty;

                    // GeneGroupList is static and shared, so groups checked in the editor affect
                    // every model built afterwards. An empty list means no GO filter.
                    if (BaseVennDiagramModel.GeneGroupList.Count() > 0)
                    {
                        expression += controller.GetGOFilterExpression(BaseVennDiagramModel.GeneGroupList, BaseVennDiagramModel.GeneFilterType);
                        // The literal "AND" is appended with no spaces added here, so the
                        // separation comes from the strings the controller returns.
                        expression += "AND";
                    }

                    // The up expression takes ifGroup, the up threshold, normalizedRC and pValue.
                    expression += controller.GetUpExpression(sample, ifGroup, upfv_log2, normalizedRC, pValue);
                    rows = table.Select(expression);
                    for (int i = 0; i < rows.Length; i++)
                    {
                        value = rows[i][controller.PrimaryKey] as string;
                        item.UpGene.Add(value);
                    }


                    // Reset before the down query, so the up expression and its filter prefix are
                    // not reused; the prefix is rebuilt from the same list.
                    expression = string.Empty;
                    if (BaseVennDiagramModel.GeneGroupList.Count() > 0)
                    {
                        expression += controller.GetGOFilterExpression(BaseVennDiagramModel.GeneGroupList, BaseVennDiagramModel.GeneFilterType);
                        expression += "AND";
                    }

                    // The down expression takes no ifGroup flag.
                    expression += controller.GetDnExpression(sample, dnfv_log2, normalizedRC, pValue);
                    rows = table.Select(expression);
                    for (int i = 0; i < rows.Length; i++)
                    {
                        value = rows[i][controller.PrimaryKey] as string;
                        item.DnGene.Add(value);
                    }

                    regionList.Add(alphas[count++], item);
                }

                #region 4번째 그래프
                // Four samples take this branch. A to D are saved into locals before any
                // combination is built, because the final four lines replace them.
                if (sampleNames.Count >= 4)
                {
                    RegionData new1, new2, new3, new4;

                    new1 = this.regionList["A"];
                    new2 = this.regionList["B"];
                    new3 = this.regionList["C"];
                    new4 = this.regionList["D"];

                    // Four samples produce 15 entries in all: ABCD, four triples, six pairs and
                    // four singles.
                    this.regionList.Add("ABCD", new1 * new2 * new3 * new4);

                    this.regionList.Add("ABC", new1 * new2 * new3 - new4);
                    this.regionList.Add("ABD", new1 * new2 * new4 - new3);
                    this.regionList.Add("ACD", new1 * new3 * new4 - new2);
                    this.regionList.Add("BCD", new2 * new3 * new4 - new1);

                    this.regionList.Add("AB", new1 * new2 - new3 - new4);
                    this.regionList.Add("AC", new1 * new3 - new2 - new4);
                    this.regionList.Add("AD", new1 * new4 - new2 - new3);
                    this.regionList.Add("BC", new2 * new3 - new1 - new4);
                    this.regionList.Add("BD", new2 * new4 - new1 - new3);
                    this.regionList.Add("CD", new3 * new4 - new1 - new2);

                    // Single letters are rewritten last, so every combination above used the
                    // original sets.
                    this.regionList["A"] = new1 - new2 - new3 - new4;
                    this.regionList["B"] = new2 - new1 - new3 - new4;
                    this.regionList["C"] = new3 - new1 - new2 - new4;
                    this.regionList["D"] = new4 - new1 - new2 - new3;
                }
                #endregion
                else if (sampleNames.Count >= 3)
                {
                    // Three samples produce seven entries: ABC, AB, AC, BC and the rewritten A, B
                    // and C.
                    RegionData new1, new2, new3;
                    new1 = this.regionList["A"];
                    new2 = this.regionList["B"];
                    new3 = this.regionList["C"];

                    this.regionList.Add("ABC", new1 * new2 * new3);

                    this.regionList.Add("AB", new1 * new2 - new3);
                    this.regionList.Add("AC", new1 * new3 - new2);
                    this.regionList.Add("BC", new2 * new3 - new1);

                    this.regionList["A"] = new1 - new2 - new3;
                    this.regionList["B"] = new2 - new1 - new3;
                    this.regionList["C"] = new3 - new1 - new2;
                }
                else if (sampleNames.Count >= 2)
                {
                    // Two samples produce AB, A and B. A single sample skips combining, and A
                    // stays as selected.
                    RegionData new1, new2;

                    new1 = this.regionList["A"];
                    new2 = this.regionList["B"];

                    this.regionList.Add("AB", new1 * new2);

                    this.regionList["A"] = new1 - new2;
                    this.regionList["B"] = new2 - new1;
                }
            }
        }
    }
}
