using System.Collections.Generic;
using System.Linq;

namespace ExcelAddIn1.Models
{
    /// <summary>
    /// The genes of one Venn region, by direction. a * b keeps the genes of both: up in both is
    /// up, down in both is down, and any other gene of both (up in one and down in another) is
    /// contra. a - b drops every gene of b.
    /// </summary>
    public class RegionData
    {
        public string Name { get; private set; }
        public List<string> UpGene { get; private set; } = new List<string>();
        public List<string> DnGene { get; private set; } = new List<string>();
        public List<string> ContraGene { get; private set; } = new List<string>();

        public RegionData(string name)
        {
            Name = name;
        }

        public List<string> AllGene
        {
            get { return UpGene.Union(DnGene).Union(ContraGene).ToList(); }
        }

        public static RegionData operator *(RegionData a, RegionData b)
        {
            RegionData result = new RegionData(a.Name + b.Name);
            result.UpGene.AddRange(a.UpGene.Intersect(b.UpGene));
            result.DnGene.AddRange(a.DnGene.Intersect(b.DnGene));
            result.ContraGene.AddRange(a.AllGene.Intersect(b.AllGene).Except(result.UpGene).Except(result.DnGene));
            return result;
        }

        public static RegionData operator -(RegionData a, RegionData b)
        {
            List<string> other = b.AllGene;
            RegionData result = new RegionData(a.Name);
            result.UpGene.AddRange(a.UpGene.Except(other));
            result.DnGene.AddRange(a.DnGene.Except(other));
            result.ContraGene.AddRange(a.ContraGene.Except(other));
            return result;
        }
    }
}
