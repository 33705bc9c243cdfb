/*
 * Builds a one-column table of the distinct values in one taxonomic column of the current report's
 * table, and stores it in the property picked by the rank name given to the constructor. At most
 * one of the six properties is filled; the rest stay null, as do all six for an unrecognised name.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ExcelAddIn1.Control.GeneSelector
{
    public class TaxonViewModel
    {
        public DataTable DataTableCollection { get; set; }
        public DataTable DataTableCollection2 { get; set; }
        public DataTable DataTableCollection3 { get; set; }
        public DataTable DataTableCollection4 { get; set; }
        public DataTable DataTableCollection5 { get; set; }
        public DataTable DataTableCollection6 { get; set; }

        public TaxonViewModel(string taxonID)
        {
            // Names are compared exactly and in lower case; a null taxonID throws
            // NullReferenceException here.
            if (taxonID.Equals("phylum"))
                DataTableCollection = GetDataTable(taxonID);
            if (taxonID.Equals("class"))
                DataTableCollection2 = GetDataTable(taxonID);
            if (taxonID.Equals("order"))
                DataTableCollection3 = GetDataTable(taxonID);
            if (taxonID.Equals("family"))
                DataTableCollection4 = GetDataTable(taxonID);
            if (taxonID.Equals("genus"))
                DataTableCollection5 = GetDataTable(taxonID);
            if (taxonID.Equals("species"))
                DataTableCollection6 = GetDataTable(taxonID);
        }

        public DataTable GetDataTable(string taxonID)
        {
            DataTable dataTable = Globals.ExDEGAAddIn.CurrentReport.GetDataTable();
            List<string> taxonValues = new List<string>();

            foreach (DataRow row in dataTable.Rows)
            {
                // Reads the column named by the rank plus "_Taxon"; if the report table lacks it,
                // the indexer throws ArgumentException.
                taxonValues.Add(row[taxonID + "_Taxon"].ToString());
            }

            DataTable dataTable2 = new DataTable();
            dataTable2.Columns.Add(taxonID, typeof(string));



            DataRow newRow = null;
            // Distinct drops repeats, so rows A, B, A become a two-row table.
            foreach (var value in taxonValues.Distinct())
            {

                newRow = dataTable2.NewRow();
                newRow[taxonID] = value;
                dataTable2.Rows.Add(newRow);
            }

            System.Diagnostics.Debug.WriteLine(dataTable2.Rows.Count);
            System.Diagnostics.Debug.WriteLine(dataTable2.Columns.Count);

            return dataTable2;
        }

    }
}
