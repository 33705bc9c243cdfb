/*
 * Fills a Venn model's regions from a report that implements IReportVennController_3; any other
 * report is left alone. While regions are built, report.table is replaced by a copy holding only
 * rows whose primary key is in report.UserInfo.FindIDS, and it is set back afterwards. Each
 * sample's RegionData gets only an up gene list from controller.GetUp, which receives the shared
 * gene-group filter and a Hashtable of thresholds. For two to four samples the sets are then
 * combined with RegionData's * and - operators into letter-combination entries.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ExcelAddIn1.Models.Version3
{
    public class VennDiagramModel : BaseVennDiagramModel
    {
        public override void Make(BaseReport_meta report, string[] samples, bool ifGroup, float upfv_log2, float dnfv_log2, float relativeAbundance, float pValue = float.NaN)
        {
            if (report is IReportVennController_3)
            {
                IReportVennController_3 controller = (report as IReportVennController_3);
                sampleNames = new List<string>(samples);
                DataTable table = controller.GetDataTable();

                // Keeps rows whose primary-key value appears in FindIDS; with no matches the copy
                // is empty.
                DataView view = table.AsEnumerable()
                    .Where(r => report.UserInfo.FindIDS.Contains(r[report.PrimaryKey]))
                    .AsDataView();
                // Replaced only for the duration of this block; the last line sets report.table to
                // the table GetDataTable returned.
                report.table = view.ToTable();  

                int count = 0;
                // Four letters allow at most four samples; a fifth throws
                // IndexOutOfRangeException.
                string[] alphas = new string[] { "A", "B", "C", "D" };

                RegionData item = null;
                Hashtable hash = null;
                List<string> list = null;
                foreach (string sample in sampleNames)
                {
                    item = new RegionData(sample);

                    // Fresh per sample. The keys "RelativeAbundance" and "pValue" are how the
                    // thresholds reach GetUp.
                    hash = new Hashtable();
                    hash.Add("RelativeAbundance", relativeAbundance);
                    hash.Add("pValue", pValue);
                    // Only the up list is filled; DnGene stays empty for every sample.
                    list = controller.GetUp(sample, ifGroup, BaseVennDiagramModel.GeneGroupList, BaseVennDiagramModel.GeneFilterType, hash);
                    //여기서 필터 된 리스트 중 범주에 포함되는 리스트만 가져 옴.
                    item.UpGene.AddRange(list);

                    regionList.Add(alphas[count++], item);
                }

                #region 4번째 그래프
                // Four samples take this branch. The original A to D sets are saved before they
                // are overwritten at its end.
                if (sampleNames.Count >= 4)
                {
                    RegionData new1, new2, new3, new4;

                    new1 = this.regionList["A"];
                    new2 = this.regionList["B"];
                    new3 = this.regionList["C"];
                    new4 = this.regionList["D"];

                    // Builds 15 entries in total from the saved originals.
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

                    // Rewritten after all combinations, which depend on the original sets.
                    this.regionList["A"] = new1 - new2 - new3 - new4;
                    this.regionList["B"] = new2 - new1 - new3 - new4;
                    this.regionList["C"] = new3 - new1 - new2 - new4;
                    this.regionList["D"] = new4 - new1 - new2 - new3;
                }
                #endregion
                else if (sampleNames.Count >= 3)
                {
                    // Three samples give ABC, three pairs and the rewritten A, B and C.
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
                    // Two samples give AB, A and B. One sample leaves A as GetUp returned it.
                    RegionData new1, new2;

                    new1 = this.regionList["A"];
                    new2 = this.regionList["B"];

                    this.regionList.Add("AB", new1 * new2);

                    this.regionList["A"] = new1 - new2;
                    this.regionList["B"] = new2 - new1;
                }
                // Runs only inside the IReportVennController_3 branch, after all regions are
                // built.
                report.table = table;
            }
        }
    }
}
