/*
 * Builds a six-rank taxonomy picker (Phylum, Class, Order, Family, Genus, Species) for the current
 * report and turns ticked names into a row filter on that report. At construction SetData reads
 * the report's DataTable once, and FillData gives each rank a one-column table of distinct names,
 * bound to one of six grids. Each grid has a Checked and an Unchecked handler. They rescan that
 * grid's checkboxes, update the rank's checkList, build an IN expression on the rank's _Taxon
 * column, collect the primary keys of the matching rows from the report data read anew, and pass
 * the keys to FilterWithKey. OnAllDataView clears the report's filter view models, unticks every
 * box and turns the sheet's AutoFilter mode off, and each Expander handler collapses every panel
 * but one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ExcelAddIn1.Control.GeneSelector {
    public partial class TaxonProto : UserControl {
        /// <summary>
        /// Report data read once in SetData. FillData only uses it to list the names, while the
        /// check handlers read the report again through GetDataTable on every event.
        /// </summary>
        DataTable allData = null;
        /// <summary>
        /// dt1 to dt6 hold the distinct names for Phylum, Class, Order, Family, Genus and Species,
        /// in that order, each in a single column named TaxonName, and back dataGrid1 to dataGrid6
        /// through their DefaultView.
        /// </summary>
        DataTable dt1 = new DataTable();
        DataTable dt2 = new DataTable();
        DataTable dt3 = new DataTable();
        DataTable dt4 = new DataTable();
        DataTable dt5 = new DataTable();
        DataTable dt6 = new DataTable();
        /// <summary>
        /// Set by DataAction to the list it is given. The assignment stores the caller's list
        /// reference, so later changes the caller makes to that list show through here.
        /// </summary>
        public List<string> datas = null;
        public List<string> data = null;
        /// <summary>
        /// checkList1 to checkList6 hold the names ticked so far for each rank, in the same rank
        /// order as dt1 to dt6. Check handlers add names without duplicates and Unchecked handlers
        /// remove them, and each rank's filter is built from its own list only.
        /// </summary>
        List<string> checkList1 = new List<string>();
        List<string> checkList2 = new List<string>();
        List<string> checkList3 = new List<string>();
        List<string> checkList4 = new List<string>();
        List<string> checkList5 = new List<string>();
        List<string> checkList6 = new List<string>();
        /// <summary>
        /// SetData must run after InitializeComponent, because FillData assigns ItemsSource on
        /// dataGrid1 to dataGrid6, which only exist once the markup has been loaded.
        /// </summary>
        public TaxonProto() {
            InitializeComponent();
            SetData();
        }
        /// <summary>
        /// Needs a current report whose table has a column "&lt;Rank&gt;_Taxon" for each of the six
        /// ranks listed below. A missing column makes the DataRow indexer in FillData throw.
        /// </summary>
        private void SetData() {
            allData = Globals.ExDEGAAddIn.CurrentReport.GetDataTable();
            List<string> ranks = new List<string>();
            ranks.Add("Phylum"); ranks.Add("Class"); ranks.Add("Order");
            ranks.Add("Family"); ranks.Add("Genus"); ranks.Add("Species");
            // Calls FillData once per rank. A second call for the same rank would add a second
            // TaxonName column to the same table and throw, so this runs only from the
            // constructor.
            for (int i = 0; i < ranks.Count; i++) {
                FillData(ranks[i]);
            }
        }

        /// <summary>
        /// Collects every row's value in the "&lt;taxon&gt;_Taxon" column, removes duplicates,
        /// drops the "." placeholder and fills the rank's table and grid. Only the branch whose
        /// name equals taxon runs, and the comparison is exact and case-sensitive. For example,
        /// Phylum values A, B, A, "." give a grid with the two rows A and B.
        /// </summary>
        private void FillData(string taxon) {
            List<string> dataAll = new List<string>();
            foreach (var row in allData.Rows) {
                // A DBNull cell turns into an empty string through ToString, so rows without a
                // value at this rank show up as one blank name in the grid.
                dataAll.Add((row as DataRow)[taxon + "_Taxon"].ToString());
            }
            if (taxon.Equals("Phylum")) {
                // Distinct compares names by exact string equality, so names that differ only in
                // case or in surrounding spaces stay as separate rows.
                IEnumerable<string> distinctValues1 = dataAll.Distinct();
                dt1.Columns.Add(new DataColumn("TaxonName"));
                foreach (string taxonName in distinctValues1) {
                    DataRow row = dt1.NewRow();
                    // "." is left out of the pick list. Rows carrying it can still be matched by
                    // other ranks, but no box at this rank selects them.
                    if (taxonName != ".") {
                        row["TaxonName"] = taxonName;
                        // Rows.Add with a single value builds a new row whose first and only
                        // column, TaxonName, gets that value.
                        dt1.Rows.Add(taxonName);
                    }
                }
                // Binding the DefaultView lets the grid sort its own view. The check handlers
                // therefore read each name back through the grid's Items rather than by position
                // in dt1.
                dataGrid1.ItemsSource = dt1.DefaultView;
            }

            // The Class to Species branches repeat the Phylum steps with dt2 to dt6 and dataGrid2
            // to dataGrid6.
            if (taxon.Equals("Class")) {
                IEnumerable<string> distinctValues1 = dataAll.Distinct();
                dt2.Columns.Add(new DataColumn("TaxonName"));
                foreach (string taxonName in distinctValues1) {
                    DataRow row = dt2.NewRow();
                    if (taxonName != ".") {
                        row["TaxonName"] = taxonName;
                        dt2.Rows.Add(taxonName);
                    }
                }
                dataGrid2.ItemsSource = dt2.DefaultView;
            }

            if (taxon.Equals("Order")) {
                IEnumerable<string> distinctValues1 = dataAll.Distinct();
                dt3.Columns.Add(new DataColumn("TaxonName"));
                foreach (string taxonName in distinctValues1) {
                    DataRow row = dt3.NewRow();
                    if (taxonName != ".") {
                        row["TaxonName"] = taxonName;
                        dt3.Rows.Add(taxonName);
                    }
                }
                dataGrid3.ItemsSource = dt3.DefaultView;
            }

            if (taxon.Equals("Family")) {
                IEnumerable<string> distinctValues1 = dataAll.Distinct();
                dt4.Columns.Add(new DataColumn("TaxonName"));
                foreach (string taxonName in distinctValues1) {
                    DataRow row = dt4.NewRow();
                    if (taxonName != ".") {
                        row["TaxonName"] = taxonName;
                        dt4.Rows.Add(taxonName);
                    }
                }
                dataGrid4.ItemsSource = dt4.DefaultView;
            }

            if (taxon.Equals("Genus")) {
                IEnumerable<string> distinctValues1 = dataAll.Distinct();
                dt5.Columns.Add(new DataColumn("TaxonName"));
                foreach (string taxonName in distinctValues1) {
                    DataRow row = dt5.NewRow();
                    if (taxonName != ".") {
                        row["TaxonName"] = taxonName;
                        dt5.Rows.Add(taxonName);
                    }
                }
                dataGrid5.ItemsSource = dt5.DefaultView;
            }

            if (taxon.Equals("Species")) {
                IEnumerable<string> distinctValues1 = dataAll.Distinct();
                dt6.Columns.Add(new DataColumn("TaxonName"));
                foreach (string taxonName in distinctValues1) {
                    DataRow row = dt6.NewRow();
                    if (taxonName != ".") {
                        row["TaxonName"] = taxonName;
                        dt6.Rows.Add(taxonName);
                    }
                }
                dataGrid6.ItemsSource = dt6.DefaultView;
            }
        }

        private void DataGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
        }

        /// <summary>
        /// Resets every filter: both filter view models are unselected before Filter is run on the
        /// first one, then the taxon boxes are cleared, and AutoFilter mode is switched off last.
        /// The ?. operators let either view model be null, in which case its steps are skipped.
        /// </summary>
        private void OnAllDataView(object sender, RoutedEventArgs e) {
            var currentReport = Globals.ExDEGAAddIn.CurrentReport;
            var dataFilterViewModel = currentReport.UserInfo.DataFilterViewModel;
            dataFilterViewModel?.UnSelectAll();
            var dataFiltersViewModel = currentReport.UserInfo.DataFiltersViewModel;
            dataFiltersViewModel?.UnSelectAll();
            dataFilterViewModel?.Filter();
            // Clearing a box raises its Unchecked event at once, so any Unchecked handler attached
            // in the markup runs once for each box cleared here, before AutoFilter mode is turned
            // off below.
            UnCheckAll();
            currentReport.Sheet.AutoFilterMode = false;
        }

        /// <summary>
        /// Unticks every box that has a generated cell in all six grids. It only changes the
        /// checkboxes: the checkLists lose names only through the Unchecked handlers those changes
        /// trigger.
        /// </summary>
        private void UnCheckAll() {
            for (int i = 0; i < dataGrid1.Items.Count; i++) {
                // The first grid column is expected to hold a CheckBox. GetCellContent returns
                // null for rows whose cell has not been generated, and for a column holding
                // something else the as cast gives null, so both cases are skipped.
                CheckBox myCheckBox = dataGrid1.Columns[0].GetCellContent(dataGrid1.Items[i]) as CheckBox;
                if (myCheckBox != null) {
                    // Only boxes that are ticked are set to false, so boxes that are already clear
                    // raise no extra Unchecked event.
                    if (myCheckBox.IsChecked == true) {
                        myCheckBox.IsChecked = false;
                    }
                }
            }

            for (int i = 0; i < dataGrid2.Items.Count; i++) {
                CheckBox myCheckBox = dataGrid2.Columns[0].GetCellContent(dataGrid2.Items[i]) as CheckBox;
                if (myCheckBox != null) {
                    if (myCheckBox.IsChecked == true) {
                        myCheckBox.IsChecked = false;
                    }
                }
            }

            for (int i = 0; i < dataGrid3.Items.Count; i++) {
                CheckBox myCheckBox = dataGrid3.Columns[0].GetCellContent(dataGrid3.Items[i]) as CheckBox;
                if (myCheckBox != null) {
                    if (myCheckBox.IsChecked == true) {
                        myCheckBox.IsChecked = false;
                    }
                }
            }

            for (int i = 0; i < dataGrid4.Items.Count; i++) {
                CheckBox myCheckBox = dataGrid4.Columns[0].GetCellContent(dataGrid4.Items[i]) as CheckBox;
                if (myCheckBox != null) {
                    if (myCheckBox.IsChecked == true) {
                        myCheckBox.IsChecked = false;
                    }
                }
            }

            for (int i = 0; i < dataGrid5.Items.Count; i++) {
                CheckBox myCheckBox = dataGrid5.Columns[0].GetCellContent(dataGrid5.Items[i]) as CheckBox;
                if (myCheckBox != null) {
                    if (myCheckBox.IsChecked == true) {
                        myCheckBox.IsChecked = false;
                    }
                }
            }

            for (int i = 0; i < dataGrid6.Items.Count; i++) {
                CheckBox myCheckBox = dataGrid6.Columns[0].GetCellContent(dataGrid6.Items[i]) as CheckBox;
                if (myCheckBox != null) {
                    if (myCheckBox.IsChecked == true) {
                        myCheckBox.IsChecked = false;
                    }
                }
            }
        }


        /// <summary>
        /// Replaces datas with the given list reference. Passing null clears it.
        /// </summary>
        private void DataAction(List<string> item) {
            datas = item;
        }

        /// <summary>
        /// Phylum Checked handler. It adds every ticked Phylum name to checkList1, finds the report
        /// rows whose Phylum_Taxon is in that list and filters the report to their primary keys. A
        /// name is added only if it is not already present. Names already in the list stay there
        /// even if their box is no longer ticked; removal happens only in OnUnchecked.
        /// </summary>
        private void OnChecked(object sender, RoutedEventArgs e) {
            // 每次按钮的点击都会重新读取report中的数据
            BaseReport_meta c = Globals.ExDEGAAddIn.CurrentReport;
            var dataTable = c.GetDataTable();
            for (int i = 0; i < dataGrid1.Items.Count; i++) {
                CheckBox myCheckBox = dataGrid1.Columns[0].GetCellContent(dataGrid1.Items[i]) as CheckBox;
                if (myCheckBox != null) {
                    if (myCheckBox.IsChecked == true) {
                        // The value is read from the grid's own row i, so it is the ticked one
                        // however the grid is sorted.
                        if (!checkList1.Contains(((DataRowView)dataGrid1.Items[i])[0].ToString()))
                            checkList1.Add(((DataRowView)dataGrid1.Items[i])[0].ToString());
                    }
                }
            }
            List<string> itemList = new List<string>();
            // Single quotes in names are doubled for the DataTable expression syntax, so O'Brien
            // becomes 'O''Brien'. With checkList1 holding A and B, the expression reads
            // Phylum_Taxon IN ('A','B').
            var stExpr = "Phylum_Taxon IN ('" + string.Join("','", checkList1.Select(s => s.Replace("'", "''"))) + "')";
            // Select runs against the table read at the top of this handler, so rows added to the
            // report since construction can match even though their names may not appear in the
            // grid.
            DataRow[] dataRows = dataTable.Select(stExpr);
            for (int j = 0; j < dataRows.Length; j++) {
                // The primary key column is named by the report. A key that is not a string,
                // including DBNull, is added as null through the as cast.
                itemList.Add(dataRows[j][c.PrimaryKey] as string);
            }
            // Only the Phylum Checked handler records the matched keys in UserInfo.FindIDS; the
            // other five Checked handlers and all Unchecked handlers leave it unchanged.
            c.UserInfo.FindIDS = itemList;
            c.FilterWithKey(itemList.ToArray(), true);
        }
        /// <summary>
        /// Phylum Unchecked handler. It removes every cleared name from checkList1, then rebuilds
        /// the filter from what is left. Rows whose cell is not generated are not visited, so their
        /// names stay in the list.
        /// </summary>
        private void OnUnchecked(object sender, RoutedEventArgs e) {
            for (int i = 0; i < dataGrid1.Items.Count; i++) {
                CheckBox myCheckBox = dataGrid1.Columns[0].GetCellContent(dataGrid1.Items[i]) as CheckBox;
                if (myCheckBox != null) {
                    if (myCheckBox.IsChecked == false) {
                        if (checkList1.Contains(((DataRowView)dataGrid1.Items[i])[0].ToString()))
                            checkList1.Remove(((DataRowView)dataGrid1.Items[i])[0].ToString());
                    }
                }
            }
            BaseReport_meta c = Globals.ExDEGAAddIn.CurrentReport;
            var dataTable = c.GetDataTable();
            List<string> itemList = new List<string>();
            // With an empty list, string.Join yields an empty string and the expression becomes
            // Phylum_Taxon IN (''), which matches only rows with an empty Phylum value.
            var stExpr = "Phylum_Taxon IN ('" + string.Join("','", checkList1.Select(s => s.Replace("'", "''"))) + "')";
            DataRow[] dataRows = dataTable.Select(stExpr);
            for (int j = 0; j < dataRows.Length; j++) {
                itemList.Add(dataRows[j][c.PrimaryKey] as string);
            }
            // When no key is found, FilterAllData runs instead of FilterWithKey with an empty
            // array. For example, clearing the last ticked Phylum normally leaves no match and
            // takes this branch.
            if (itemList.Count > 0) {
                c.FilterWithKey(itemList.ToArray(), true);
            } else {
                c.FilterAllData(true);
            }
        }

        /// <summary>
        /// Class Checked handler. It works like OnChecked on dataGrid2, checkList2 and Class_Taxon,
        /// but it does not set FindIDS.
        /// </summary>
        private void OnChecked2(object sender, RoutedEventArgs e) {
            BaseReport_meta c = Globals.ExDEGAAddIn.CurrentReport;
            var dataTable = c.GetDataTable();
            for (int i = 0; i < dataGrid2.Items.Count; i++) {
                CheckBox myCheckBox = dataGrid2.Columns[0].GetCellContent(dataGrid2.Items[i]) as CheckBox;
                if (myCheckBox != null) {
                    if (myCheckBox.IsChecked == true) {
                        if (!checkList2.Contains(((DataRowView)dataGrid2.Items[i])[0].ToString()))
                            checkList2.Add(((DataRowView)dataGrid2.Items[i])[0].ToString());
                    }
                }
            }
            List<string> itemList = new List<string>();
            var stExpr = "Class_Taxon IN ('" + string.Join("','", checkList2.Select(s => s.Replace("'", "''"))) + "')";
            DataRow[] dataRows = dataTable.Select(stExpr);
            for (int j = 0; j < dataRows.Length; j++) {
                itemList.Add(dataRows[j][c.PrimaryKey] as string);
            }
            // Unlike the Unchecked handlers, this passes the key list to FilterWithKey even when
            // it is empty.
            c.FilterWithKey(itemList.ToArray(), true);
        }
        /// <summary>
        /// Class Unchecked handler. It works like OnUnchecked, with dataGrid2, checkList2 and
        /// Class_Taxon, including the FilterAllData fallback when nothing matches.
        /// </summary>
        private void OnUnchecked2(object sender, RoutedEventArgs e) {
            for (int i = 0; i < dataGrid2.Items.Count; i++) {
                CheckBox myCheckBox = dataGrid2.Columns[0].GetCellContent(dataGrid2.Items[i]) as CheckBox;
                if (myCheckBox != null) {
                    if (myCheckBox.IsChecked == false) {
                        if (checkList2.Contains(((DataRowView)dataGrid2.Items[i])[0].ToString()))
                            checkList2.Remove(((DataRowView)dataGrid2.Items[i])[0].ToString());
                    }
                }
            }
            BaseReport_meta c = Globals.ExDEGAAddIn.CurrentReport;
            var dataTable = c.GetDataTable();
            List<string> itemList = new List<string>();
            var stExpr = "Class_Taxon IN ('" + string.Join("','", checkList2.Select(s => s.Replace("'", "''"))) + "')";
            DataRow[] dataRows = dataTable.Select(stExpr);
            for (int j = 0; j < dataRows.Length; j++) {
                itemList.Add(dataRows[j][c.PrimaryKey] as string);
            }
            if (itemList.Count > 0) {
                c.FilterWithKey(itemList.ToArray(), true);
            } else {
                c.FilterAllData(true);
            }
        }

        /// <summary>
        /// Order Unchecked handler. It removes cleared names from checkList3 and filters on
        /// Order_Taxon, falling back to FilterAllData when no key matches.
        /// </summary>
        private void OnUnchecked3(object sender, RoutedEventArgs e) {
            for (int i = 0; i < dataGrid3.Items.Count; i++) {
                CheckBox myCheckBox = dataGrid3.Columns[0].GetCellContent(dataGrid3.Items[i]) as CheckBox;
                if (myCheckBox != null) {
                    if (myCheckBox.IsChecked == false) {
                        if (checkList3.Contains(((DataRowView)dataGrid3.Items[i])[0].ToString()))
                            checkList3.Remove(((DataRowView)dataGrid3.Items[i])[0].ToString());
                    }
                }
            }
            BaseReport_meta c = Globals.ExDEGAAddIn.CurrentReport;
            var dataTable = c.GetDataTable();
            List<string> itemList = new List<string>();
            var stExpr = "Order_Taxon IN ('" + string.Join("','", checkList3.Select(s => s.Replace("'", "''"))) + "')";
            DataRow[] dataRows = dataTable.Select(stExpr);
            for (int j = 0; j < dataRows.Length; j++) {
                itemList.Add(dataRows[j][c.PrimaryKey] as string);
            }
            if (itemList.Count > 0) {
                c.FilterWithKey(itemList.ToArray(), true);
            } else {
                c.FilterAllData(true);
            }
        }

        /// <summary>
        /// Order Checked handler. It adds ticked names from dataGrid3 to checkList3 and filters on
        /// Order_Taxon. The key list is not checked for being empty.
        /// </summary>
        private void OnChecked3(object sender, RoutedEventArgs e) {
            BaseReport_meta c = Globals.ExDEGAAddIn.CurrentReport;
            var dataTable = c.GetDataTable();
            for (int i = 0; i < dataGrid3.Items.Count; i++) {
                CheckBox myCheckBox = dataGrid3.Columns[0].GetCellContent(dataGrid3.Items[i]) as CheckBox;
                if (myCheckBox != null) {
                    if (myCheckBox.IsChecked == true) {
                        if (!checkList3.Contains(((DataRowView)dataGrid3.Items[i])[0].ToString()))
                            checkList3.Add(((DataRowView)dataGrid3.Items[i])[0].ToString());
                    }
                }
            }
            List<string> itemList = new List<string>();
            var stExpr = "Order_Taxon IN ('" + string.Join("','", checkList3.Select(s => s.Replace("'", "''"))) + "')";
            DataRow[] dataRows = dataTable.Select(stExpr);
            for (int j = 0; j < dataRows.Length; j++) {
                itemList.Add(dataRows[j][c.PrimaryKey] as string);
            }
            c.FilterWithKey(itemList.ToArray(), true);
        }
        /// <summary>
        /// Family Unchecked handler. It removes cleared names from checkList4 and filters on
        /// Family_Taxon, falling back to FilterAllData when no key matches.
        /// </summary>
        private void OnUnchecked4(object sender, RoutedEventArgs e) {
            for (int i = 0; i < dataGrid4.Items.Count; i++) {
                CheckBox myCheckBox = dataGrid4.Columns[0].GetCellContent(dataGrid4.Items[i]) as CheckBox;
                if (myCheckBox != null) {
                    if (myCheckBox.IsChecked == false) {
                        if (checkList4.Contains(((DataRowView)dataGrid4.Items[i])[0].ToString()))
                            checkList4.Remove(((DataRowView)dataGrid4.Items[i])[0].ToString());
                    }
                }
            }
            BaseReport_meta c = Globals.ExDEGAAddIn.CurrentReport;
            var dataTable = c.GetDataTable();
            List<string> itemList = new List<string>();
            var stExpr = "Family_Taxon IN ('" + string.Join("','", checkList4.Select(s => s.Replace("'", "''"))) + "')";
            DataRow[] dataRows = dataTable.Select(stExpr);
            for (int j = 0; j < dataRows.Length; j++) {
                itemList.Add(dataRows[j][c.PrimaryKey] as string);
            }
            if (itemList.Count > 0) {
                c.FilterWithKey(itemList.ToArray(), true);
            } else {
                c.FilterAllData(true);
            }
        }

        /// <summary>
        /// Family Checked handler. It adds ticked names from dataGrid4 to checkList4 and filters
        /// the report to the keys of rows whose Family_Taxon is in that list.
        /// </summary>
        private void OnChecked4(object sender, RoutedEventArgs e) {
            BaseReport_meta c = Globals.ExDEGAAddIn.CurrentReport;
            var dataTable = c.GetDataTable();
            for (int i = 0; i < dataGrid4.Items.Count; i++) {
                CheckBox myCheckBox = dataGrid4.Columns[0].GetCellContent(dataGrid4.Items[i]) as CheckBox;
                if (myCheckBox != null) {
                    if (myCheckBox.IsChecked == true) {
                        if (!checkList4.Contains(((DataRowView)dataGrid4.Items[i])[0].ToString()))
                            checkList4.Add(((DataRowView)dataGrid4.Items[i])[0].ToString());
                    }
                }
            }
            List<string> itemList = new List<string>();
            var stExpr = "Family_Taxon IN ('" + string.Join("','", checkList4.Select(s => s.Replace("'", "''"))) + "')";
            DataRow[] dataRows = dataTable.Select(stExpr);
            for (int j = 0; j < dataRows.Length; j++) {
                itemList.Add(dataRows[j][c.PrimaryKey] as string);
            }
            c.FilterWithKey(itemList.ToArray(), true);
        }

        /// <summary>
        /// Genus Unchecked handler. It removes cleared names from checkList5 and filters on
        /// Genus_Taxon, falling back to FilterAllData when no key matches.
        /// </summary>
        private void OnUnchecked5(object sender, RoutedEventArgs e) {
            for (int i = 0; i < dataGrid5.Items.Count; i++) {
                CheckBox myCheckBox = dataGrid5.Columns[0].GetCellContent(dataGrid5.Items[i]) as CheckBox;
                if (myCheckBox != null) {
                    if (myCheckBox.IsChecked == false) {
                        if (checkList5.Contains(((DataRowView)dataGrid5.Items[i])[0].ToString()))
                            checkList5.Remove(((DataRowView)dataGrid5.Items[i])[0].ToString());
                    }
                }
            }
            BaseReport_meta c = Globals.ExDEGAAddIn.CurrentReport;
            var dataTable = c.GetDataTable();
            List<string> itemList = new List<string>();
            var stExpr = "Genus_Taxon IN ('" + string.Join("','", checkList5.Select(s => s.Replace("'", "''"))) + "')";
            DataRow[] dataRows = dataTable.Select(stExpr);
            for (int j = 0; j < dataRows.Length; j++) {
                itemList.Add(dataRows[j][c.PrimaryKey] as string);
            }
            if (itemList.Count > 0) {
                c.FilterWithKey(itemList.ToArray(), true);
            } else {
                c.FilterAllData(true);
            }
        }

        /// <summary>
        /// Genus Checked handler. It adds ticked names from dataGrid5 to checkList5 and filters the
        /// report to the keys of rows whose Genus_Taxon is in that list.
        /// </summary>
        private void OnChecked5(object sender, RoutedEventArgs e) {
            BaseReport_meta c = Globals.ExDEGAAddIn.CurrentReport;
            var dataTable = c.GetDataTable();
            for (int i = 0; i < dataGrid5.Items.Count; i++) {
                CheckBox myCheckBox = dataGrid5.Columns[0].GetCellContent(dataGrid5.Items[i]) as CheckBox;
                if (myCheckBox != null) {
                    if (myCheckBox.IsChecked == true) {
                        if (!checkList5.Contains(((DataRowView)dataGrid5.Items[i])[0].ToString()))
                            checkList5.Add(((DataRowView)dataGrid5.Items[i])[0].ToString());
                    }
                }
            }
            List<string> itemList = new List<string>();
            var stExpr = "Genus_Taxon IN ('" + string.Join("','", checkList5.Select(s => s.Replace("'", "''"))) + "')";
            DataRow[] dataRows = dataTable.Select(stExpr);
            for (int j = 0; j < dataRows.Length; j++) {
                itemList.Add(dataRows[j][c.PrimaryKey] as string);
            }
            c.FilterWithKey(itemList.ToArray(), true);
        }

        /// <summary>
        /// Species Unchecked handler. It removes cleared names from checkList6 and filters on
        /// Species_Taxon, falling back to FilterAllData when no key matches.
        /// </summary>
        private void OnUnchecked6(object sender, RoutedEventArgs e) {
            for (int i = 0; i < dataGrid6.Items.Count; i++) {
                CheckBox myCheckBox = dataGrid6.Columns[0].GetCellContent(dataGrid6.Items[i]) as CheckBox;
                if (myCheckBox != null) {
                    if (myCheckBox.IsChecked == false) {
                        if (checkList6.Contains(((DataRowView)dataGrid6.Items[i])[0].ToString()))
                            checkList6.Remove(((DataRowView)dataGrid6.Items[i])[0].ToString());
                    }
                }
            }
            BaseReport_meta c = Globals.ExDEGAAddIn.CurrentReport;
            var dataTable = c.GetDataTable();
            List<string> itemList = new List<string>();
            var stExpr = "Species_Taxon IN ('" + string.Join("','", checkList6.Select(s => s.Replace("'", "''"))) + "')";
            DataRow[] dataRows = dataTable.Select(stExpr);
            for (int j = 0; j < dataRows.Length; j++) {
                itemList.Add(dataRows[j][c.PrimaryKey] as string);
            }
            if (itemList.Count > 0) {
                c.FilterWithKey(itemList.ToArray(), true);
            } else {
                c.FilterAllData(true);
            }
        }

        /// <summary>
        /// Species Checked handler. It adds ticked names from dataGrid6 to checkList6 and filters
        /// the report to the keys of rows whose Species_Taxon is in that list.
        /// </summary>
        private void OnChecked6(object sender, RoutedEventArgs e) {
            BaseReport_meta c = Globals.ExDEGAAddIn.CurrentReport;
            var dataTable = c.GetDataTable();
            for (int i = 0; i < dataGrid6.Items.Count; i++) {
                CheckBox myCheckBox = dataGrid6.Columns[0].GetCellContent(dataGrid6.Items[i]) as CheckBox;
                if (myCheckBox != null) {
                    if (myCheckBox.IsChecked == true) {
                        if (!checkList6.Contains(((DataRowView)dataGrid6.Items[i])[0].ToString()))
                            checkList6.Add(((DataRowView)dataGrid6.Items[i])[0].ToString());
                    }
                }
            }
            List<string> itemList = new List<string>();
            var stExpr = "Species_Taxon IN ('" + string.Join("','", checkList6.Select(s => s.Replace("'", "''"))) + "')";
            DataRow[] dataRows = dataTable.Select(stExpr);
            for (int j = 0; j < dataRows.Length; j++) {
                itemList.Add(dataRows[j][c.PrimaryKey] as string);
            }
            c.FilterWithKey(itemList.ToArray(), true);
        }

        /// <summary>
        /// Collapses every panel except ep2. Each ExpanderN handler leaves only epN alone, so
        /// whichever handler ran last decides which single panel can stay open.
        /// </summary>
        private void Expander2(object sender, RoutedEventArgs e) {
            ep1.IsExpanded = false;
            ep3.IsExpanded = false;
            ep4.IsExpanded = false;
            ep5.IsExpanded = false;
            ep6.IsExpanded = false;
        }

        /// <summary>
        /// Collapses every panel except ep1. Setting IsExpanded to false raises the Collapsed
        /// event, not Expanded.
        /// </summary>
        private void Expander1(object sender, RoutedEventArgs e) {
            ep2.IsExpanded = false;
            ep3.IsExpanded = false;
            ep4.IsExpanded = false;
            ep5.IsExpanded = false;
            ep6.IsExpanded = false;
        }
        /// <summary>
        /// Collapses every panel except ep6, leaving ep6 in whatever state it already has.
        /// </summary>
        private void Expander6(object sender, RoutedEventArgs e) {
            ep1.IsExpanded = false;
            ep2.IsExpanded = false;
            ep3.IsExpanded = false;
            ep4.IsExpanded = false;
            ep5.IsExpanded = false;
        }
        /// <summary>
        /// Collapses every panel except ep5, leaving ep5 in whatever state it already has.
        /// </summary>
        private void Expander5(object sender, RoutedEventArgs e) {
            ep1.IsExpanded = false;
            ep2.IsExpanded = false;
            ep3.IsExpanded = false;
            ep4.IsExpanded = false;
            ep6.IsExpanded = false;

        }
        /// <summary>
        /// Collapses every panel except ep4, leaving ep4 in whatever state it already has.
        /// </summary>
        private void Expander4(object sender, RoutedEventArgs e) {
            ep1.IsExpanded = false;
            ep2.IsExpanded = false;
            ep3.IsExpanded = false;
            ep5.IsExpanded = false;
            ep6.IsExpanded = false;

        }
        /// <summary>
        /// Collapses every panel except ep3, leaving ep3 in whatever state it already has.
        /// </summary>
        private void Expander3(object sender, RoutedEventArgs e) {
            ep1.IsExpanded = false;
            ep2.IsExpanded = false;
            ep4.IsExpanded = false;
            ep5.IsExpanded = false;
            ep6.IsExpanded = false;
        }
    }
}
