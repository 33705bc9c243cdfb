/*
 * Holds the tallies for one named gene category: the total gene count, the up and down counts, and
 * the gene lists behind them. Callers fill the public count fields and add to the lists. Make
 * derives significantCount from the up and down counts, so it must run after both are set.
 */
using System.Collections.Generic;

namespace ExcelAddIn1.Models
{
    public class Significant
    {
        public string name = string.Empty;
        public int count = 0;
        public int significantCount = 0;
        public int significantUpCount = 0;
        public int significantDnCount = 0;
        //이름, 유전자 카운트, up발현 유전자 카운트, down 발현 유전자 카운트
        private List<string> allGene = new List<string>();
        public List<string> AllGene
        {
            get { return this.allGene; }
        }
        private List<string> upGene = new List<string>();
        public List<string> UpGene
        {
            get { return this.upGene; }
        }
        private List<string> dnGene = new List<string>();
        public List<string> DnGene
        {
            get { return this.dnGene; }
        }

        public Significant(string name)
        {
            this.name = name;
        }

        public string SimpleInfo()
        {
            // Builds a five-line text: the name, then the total, significant, up and down counts.
            return "" + this.name +
                "\nTotal Count: " + this.count +
                "\nSignificant Count: " + this.significantCount +
                "\nSignificant Up Count: " + this.significantUpCount +
                "\nSignificant Down Count: " + this.significantDnCount;
        }

        public void Make()
        {
            // For example, 5 up and 3 down give 8; the total count takes no part in this.
            this.significantCount = this.significantUpCount + this.significantDnCount;
        }
    }
}
