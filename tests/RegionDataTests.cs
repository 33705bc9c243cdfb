/*
 * Checks RegionData's operators: * keeps genes the regions share, sorted by direction or marked
 * contra, and - removes from the first region every gene of the second.
 */
using ExcelAddIn1.Models;
using Xunit;

namespace ExcelAddIn1.Tests
{
    public class RegionDataTests
    {
        private static RegionData Region(string name, string[] up, string[] dn)
        {
            var region = new RegionData(name);
            region.UpGene.AddRange(up);
            region.DnGene.AddRange(dn);
            return region;
        }

        [Fact]
        public void IntersectionKeepsSharedGenesByDirectionAndMixedOnesAsContra()
        {
            var a = Region("A", new[] { "g1", "g2", "g3" }, new[] { "g4" });
            var b = Region("B", new[] { "g1", "g4" }, new[] { "g2", "g5" });

            var ab = a * b;

            Assert.Equal(new[] { "g1" }, ab.UpGene);
            Assert.Empty(ab.DnGene);
            // g2 is up in A and down in B, and g4 is the reverse, so both land in ContraGene; g3
            // and g5 are in one region only and drop out.
            Assert.Equal(new[] { "g2", "g4" }, ab.ContraGene);
        }

        [Fact]
        public void DifferenceDropsEveryGeneOfTheOtherRegion()
        {
            var a = Region("A", new[] { "g1", "g2", "g3" }, new[] { "g4", "g6" });
            var b = Region("B", new[] { "g1" }, new[] { "g2", "g4" });

            var onlyA = a - b;

            // g2 is up in A but down in B and is still dropped, so direction plays no part in the
            // difference.
            Assert.Equal(new[] { "g3" }, onlyA.UpGene);
            Assert.Equal(new[] { "g6" }, onlyA.DnGene);
        }
    }
}
