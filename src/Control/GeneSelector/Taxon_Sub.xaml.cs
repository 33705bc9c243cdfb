/*
 * Shows the distinct values of six taxonomic columns of the current report's table in six grids,
 * one per rank, and lets the user tick rows. The constructor loads the table once into allData and
 * calls FillData per rank, each call filling its own dtN and binding the matching dataGridN.
 * Ticking rebuilds data, and the button passes data to FormSendEvent2 subscribers.
 */
using ExcelAddIn1.Code.ExGenes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ExcelAddIn1.Control.GeneSelector
{
    public partial class Taxon_Sub : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Stays null until the first tick, so a click before any tick sends null; each tick
        /// replaces the list rather than changing it.
        /// </summary>
        public List<string> data = null;

        public Taxon_Sub()
        {
            InitializeComponent();

            // Must be set before the loop below, since FillData reads its rows; field
            // initializers, including allData = null, have already run by now.
            allData = Globals.ExDEGAAddIn.CurrentReport.GetDataTable();

           

            // These names must match both the "_Taxon" column prefixes in the report and the
            // strings FillData tests; a missing column makes the row indexer throw and the
            // constructor fail.
            List<string> taxons = new List<string>();

            taxons.Add("Phylum");
            taxons.Add("Class");
            taxons.Add("Order");
            taxons.Add("Family");
            taxons.Add("Genus");
            taxons.Add("Species");

          

            // Each rank is filled once; a second FillData call for the same rank would add another
            // TaxonName column and throw DuplicateNameException.
            for (int i = 0; i<taxons.Count ; i++)
            {
                FillData(taxons[i]);
            }
        }


        DataTable allData = null;

        DataTable dt1 = new DataTable();
        DataTable dt2 = new DataTable();
        DataTable dt3 = new DataTable();
        DataTable dt4 = new DataTable();
        DataTable dt5 = new DataTable();
        DataTable dt6 = new DataTable();

   

        private void FillData(string taxon)
        {
            

            List<string> taxonValues = new List<string>();

            foreach (DataRow row in allData.Rows)
            {
                // DBNull values become empty strings through ToString, so empty cells show up as
                // one blank entry.
                taxonValues.Add(row[taxon + "_Taxon"].ToString());
            }



            if (taxon.Equals("Phylum"))
            {
                IEnumerable<string> distinctValues1 = taxonValues.Distinct();

              

                dt1.Columns.Add(new DataColumn("TaxonName")); //Creaa na culumn

                foreach (string st in distinctValues1)
                {
                    DataRow dr = dt1.NewRow();

                    // Values equal to "." are left out, so A, ., B, A yields rows A and B.
                    if (st != ".")
                    {
                        dr["TaxonName"] = st;

                        // A single value fills the first and only column, TaxonName.
                        dt1.Rows.Add(st);
                    }
                }

                // The grid reads the table through its DataView, so each grid item is a
                // DataRowView, which CheckBox_Checked relies on.
                dataGrid1.ItemsSource = dt1.DefaultView;

            }

            // The branches for the other five ranks repeat these steps, each with its own table
            // and grid.
            if (taxon.Equals("Class"))
            {


                IEnumerable<string> distinctValues2 = taxonValues.Distinct();

                dt2.Columns.Add(new DataColumn("TaxonName")); //Creaa na culumn

                foreach (string st in distinctValues2)
                {


                  

                    DataRow dr = dt2.NewRow();

                    if (st != ".")
                    {
                        dr["TaxonName"] = st;

                        dt2.Rows.Add(st);
                    }
                }

                dataGrid2.ItemsSource = dt2.DefaultView;
            }

            if (taxon.Equals("Order"))
            {


                IEnumerable<string> distinctValues3 = taxonValues.Distinct();

                dt3.Columns.Add(new DataColumn("TaxonName")); //Creaa na culumn

                foreach (string st in distinctValues3)
                {


                 

                    DataRow dr = dt3.NewRow();

                    if (st != ".")
                    {
                        dr["TaxonName"] = st;

                        dt3.Rows.Add(st);
                    }
                    
                }

                dataGrid3.ItemsSource = dt3.DefaultView;
            }

            if (taxon.Equals("Family"))
            {


                IEnumerable<string> distinctValues4 = taxonValues.Distinct();

                dt4.Columns.Add(new DataColumn("TaxonName")); //Creaa na culumn

                foreach (string st in distinctValues4)
                {




                    DataRow dr = dt4.NewRow();

                    if (st != ".")
                    {
                        dr["TaxonName"] = st;

                        dt4.Rows.Add(st);
                    }

                    
                }

                dataGrid4.ItemsSource = dt4.DefaultView;

            }


            if (taxon.Equals("Genus"))
            {


                IEnumerable<string> distinctValues5 = taxonValues.Distinct();

                dt5.Columns.Add(new DataColumn("TaxonName")); //Creaa na culumn

                foreach (string st in distinctValues5)
                {




                    DataRow dr = dt5.NewRow();

                    if (st != ".")
                    {
                        dr["TaxonName"] = st;

                        dt5.Rows.Add(st);
                    }
                }

                dataGrid5.ItemsSource = dt5.DefaultView;
            }

            if (taxon.Equals("Species"))
            {


                IEnumerable<string> distinctValues6 = taxonValues.Distinct();

                dt6.Columns.Add(new DataColumn("TaxonName")); //Creaa na culumn

                foreach (string st in distinctValues6)
                {
                    DataRow dr = dt6.NewRow();

                    if (st != ".")
                    {
                        dr["TaxonName"] = st;

                        dt6.Rows.Add(st);
                    }


                    
                }

                dataGrid6.ItemsSource = dt6.DefaultView;



            }
        }

        /// <summary>
        /// Checks for subscribers first, since raising an event with none attached would throw
        /// NullReferenceException.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {

            if (FormSendEvent2 != null)
            {
                FormSendEvent2(data);
            }




        }


        public delegate void FormSendDataHandler2(List<string> obj);
        public event FormSendDataHandler2 FormSendEvent2 = null;

        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {

            // Every tick or untick rebuilds the selection from the boxes that are ticked now.
            data = new List<string>();


            // Only dataGrid1 is scanned, so ticks in the other five grids add nothing to data.
            for (int i = 0; i < dataGrid1.Items.Count; i++)
            {
                // GetCellContent returns null for rows the grid has not generated, such as
                // virtualized rows out of view; those rows are skipped.
                CheckBox checkBox = dataGrid1.Columns[0].GetCellContent(dataGrid1.Items[i]) as CheckBox;

                if (checkBox != null)
                {
                    // Debug.WriteLine calls are left out of release builds, so this line runs only
                    // in debug builds.
                    Debug.WriteLine(dataGrid1.Columns[1].GetCellContent(dataGrid1.Items[i]).ToString());
                    // IsChecked is a nullable bool, so an indeterminate box counts as unticked;
                    // the value added is column 0 of the row's DataRowView.
                    if (checkBox.IsChecked == true)
                        data.Add(((DataRowView)dataGrid1.Items[i])[0].ToString());
                }
            }

        }

    }
}
