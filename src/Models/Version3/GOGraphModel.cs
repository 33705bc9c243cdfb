/*
 * Creates one Significant record per GO term in the controller's QuickGos list. Gene lists come
 * straight from the controller's GetTotalWithGeneSymbol, GetUpWithGeneSymbol and
 * GetDnWithGeneSymbol methods, and each list's length becomes the matching tally. Records are kept
 * by term name and exposed through IGroupGraphModel.Significants.
 */
using System.Collections.Generic;
using System.Data;

namespace ExcelAddIn1.Models.Version3
{
    public class GOGraphModel : IGroupGraphModel
    {
        #region Private Member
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
            Significant item = null;
            // Reused for each of the three lookups. Its contents are copied with AddRange before
            // the next call replaces it.
            List<string> list = null;
            foreach (string key in controller.QuickGos)
            {
                //함수 항목 생성
                item = new Significant(key);    //key = 함수 이름

                // The list's Count sets the total, so it must hold one entry per gene in the term.
                list = controller.GetTotalWithGeneSymbol(key);

                item.count = list.Count;
                item.AllGene.AddRange(list);

                // The third argument is null for both the up and the down lookup; p1, p2 and p3
                // are not passed on.
                list = controller.GetUpWithGeneSymbol(sample, key, null); //sample, kkey => 조건에 맞는 
                item.significantUpCount = list.Count;
                item.UpGene.AddRange(list);

                list = controller.GetDnWithGeneSymbol(sample, key, null);
                item.significantDnCount = list.Count;
                item.DnGene.AddRange(list);

                item.Make();

                // Dictionary.Add throws if a term repeats.
                this.significantList.Add(key, item);
            }
        }
        #endregion

        /// <summary>
        /// Passes fixed defaults, which this Make does not forward to the controller.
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
