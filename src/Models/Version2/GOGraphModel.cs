/*
 * Creates one Significant record per GO term in the controller's QuickGos list. It runs
 * DataTable.Select with the controller's total, up and down expressions for that term and sample.
 * Row counts become the record's tallies, and each row's primary-key value is added to the
 * matching gene list. Records are stored by term name, and the IGroupGraphModel interface exposes
 * them as Significants.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ExcelAddIn1.Models.Version2
{
    public class GOGraphModel : IGroupGraphModel
    {
        #region Private Member

        /// <summary>
        /// One record per GO term. Dictionary.Add throws when a term comes twice, within one Make
        /// or across calls.
        /// </summary>
        private Dictionary<string, Significant> significantList = new Dictionary<string, Significant>();

        #endregion

        #region Constructor
        public GOGraphModel()
        {
        }
        #endregion

        #region Public Function
        public void Make(IReportGOGraph controller, string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN)
        {
            DataTable table = controller.GetDataTable();

            string value = string.Empty;
            DataRow[] rows;

            Significant item = null;
            foreach (string key in controller.QuickGos)
            {
                item = new Significant(key);

                rows = table.Select(controller.GetTotalExpression(key));
                item.count = rows.Length;
                for (int i = 0; i < rows.Length; i++)
                {
                    // A non-string key value becomes null through 'as string' and is still added.
                    value = rows[i][controller.PrimaryKey] as string;
                    item.AllGene.Add(value);
                }

                // p1, p2 and p3 are passed unchanged to both the up and the down expression
                // builders.
                rows = table.Select(controller.GetUpExpression(sample, p1, p2, p3, key));
                item.significantUpCount = rows.Length;
                for (int i = 0; i < rows.Length; i++)
                {
                    value = rows[i][controller.PrimaryKey] as string;
                    item.UpGene.Add(value);
                }

                rows = table.Select(controller.GetDnExpression(sample, p1, p2, p3, key));
                item.significantDnCount = rows.Length;
                for (int i = 0; i < rows.Length; i++)
                {
                    value = rows[i][controller.PrimaryKey] as string;
                    item.DnGene.Add(value);
                }

                // Must follow both count assignments, because the significant total is up plus
                // down.
                item.Make();

                this.significantList.Add(key, item);
            }
        }
        #endregion

        /// <summary>
        /// Uses float.MinValue, float.MinValue and NaN as thresholds, the same values as the
        /// parameter defaults.
        /// </summary>
        void IGroupGraphModel.Make(IReportGOGraph reportGOGraph, string sampleName)
        {
            Make(reportGOGraph, sampleName, float.MinValue, float.MinValue, float.NaN);
        }

        IEnumerable<Significant> IGroupGraphModel.Significants
        {
            get
            {
                return this.significantList.Values;
            }
        }
    }
}
