using System.Collections.Generic;
using System.Linq;

namespace ExcelAddIn1.Models
{
    /// <summary>
    /// Venn regions built by Make: "A" to "D" hold each sample's own genes and "AB", "ABC", ...
    /// the genes the samples share. "" asks for all regions together; a region the diagram does
    /// not have is empty.
    /// </summary>
    public abstract class BaseVennDiagramModel : IVennDiagramModel
    {
        /// <summary>
        /// Gene groups that every model restricts its genes to, and how they combine.
        /// </summary>
        public static List<string> GeneGroupList = new List<string>();
        public static FilterType GeneFilterType = FilterType.AND;

        protected List<string> sampleNames = new List<string>();
        protected Dictionary<string, RegionData> regionList = new Dictionary<string, RegionData>();

        public abstract void Make(BaseReport_meta report, string[] samples, bool ifGroup, float upfv_log2, float dnfv_log2, float normalizedRC, float pValue = float.NaN);

        public List<string> SampleNames
        {
            get { return sampleNames; }
        }

        public int SampleCount
        {
            get { return sampleNames.Count; }
        }

        private IEnumerable<RegionData> Regions(string region)
        {
            if (string.IsNullOrEmpty(region))
            {
                return regionList.Values;
            }
            return regionList.Where(r => r.Key == region).Select(r => r.Value);
        }

        public List<string> GetUpGenes(string region)
        {
            return Regions(region).SelectMany(r => r.UpGene).Distinct().ToList();
        }

        public List<string> GetDnGenes(string region)
        {
            return Regions(region).SelectMany(r => r.DnGene).Distinct().ToList();
        }

        public List<string> GetContraGenes(string region)
        {
            return Regions(region).SelectMany(r => r.ContraGene).Distinct().ToList();
        }

        public List<string> GetAllGenes(string region)
        {
            return Regions(region).SelectMany(r => r.AllGene).Distinct().ToList();
        }

        public int GetUpCount(string region)
        {
            return GetUpGenes(region).Count;
        }

        public int GetDnCount(string region)
        {
            return GetDnGenes(region).Count;
        }

        public int GetContraCount(string region)
        {
            return GetContraGenes(region).Count;
        }
    }
}
