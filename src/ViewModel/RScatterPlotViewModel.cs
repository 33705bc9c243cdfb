/*
 * Prepares the data for a scatter plot comparing one compare's control and sample columns. It also
 * holds the selected compare, fold value, colours and the document or web source a view binds to.
 * The constructor lists the report's compares for selection, and GetData later reads CompareName
 * to choose the columns. The worker handlers detach themselves when they run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Data;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Syncfusion.Windows.Shared;
using DataTable = System.Data.DataTable;

namespace ExcelAddIn1.ViewModel
{
    public class RScatterPlotViewModel : NotificationObject
    {
        private Stream docStream;
        private Uri webAddress = null;
        private bool start_worker = false;
        private BackgroundWorker worker = new BackgroundWorker();
        private readonly CollectionView compareEntries;
        private readonly CollectionView colorList;
        private readonly CollectionView colorList2;

        /// <summary>
        /// Auto-properties like this one and Title raise no PropertyChanged, unlike DocumentStream
        /// and WebAddress.
        /// </summary>
        public bool Updateable { get; set; } = true;

        public string Title { get; set; }

        public Stream DocumentStream
        {
            get
            {
                return this.docStream;
            }
            set
            {
                this.docStream = value;
                RaisePropertyChanged("DocumentStream");
            }
        }

        public Uri WebAddress
        {
            get
            {
                return this.webAddress;
            }
            set
            {
                this.webAddress = value;
                RaisePropertyChanged("WebAddress");
            }
        }

        public CollectionView CompareEntries
        {
            get
            {
                return this.compareEntries;
            }
        }
        public string CompareName { get; set; }
        public float FoldValue { get; set; }

        public CollectionView ColorList
        {
            get
            {
                return this.colorList;
            }
        }

        public CollectionView ColorList2
        {
            get
            {
                return this.colorList2;
            }
        }
        public string UpColor { get; set; }
        public string DownColor { get; set; }

        public RScatterPlotViewModel()
        {
            // If the current report cannot be read, the exception is swallowed and CompareEntries
            // stays null.
            try
            {
                BaseReport_meta report = Globals.ExDEGAAddIn.CurrentReport;
                IList<CompareEntry> entries = new List<CompareEntry>();
                foreach (string compare in report.Compares)
                {
                    entries.Add(new CompareEntry(compare));
                }
                this.compareEntries = new CollectionView(entries);
            }
            catch (Exception)
            {

            }
        }

        public DataTable GetData()
        {
            BaseReport_meta report = Globals.ExDEGAAddIn.CurrentReport;
            // CompareName must already name a compare, because both column names are derived from
            // it.
            string control = report.GetControlName(this.CompareName);
            string sample = report.GetExternalName(this.CompareName);
            DataView view = new DataView(report.GetDataTable());
            // Copies only ID, Gene Symbol and the two compare columns into a new table named
            // "Selected"; false keeps duplicate rows.
            DataTable selected = view.ToTable("Selected", false, "ID", "Gene Symbol", control, sample);
            // Renaming to fixed names lets consumers read "Control" and "Sample" whatever compare
            // is chosen.
            selected.Columns[control].ColumnName = "Control";
            selected.Columns[sample].ColumnName = "Sample";
            return selected;
        }

        internal void Update()
        {
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The handler removes itself and clears start_worker, so a later run must attach it
            // again.
            worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
            start_worker = false;
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            worker.DoWork -= new DoWorkEventHandler(Worker_DoWork);
        }

        public class CompareEntry
        {
            public string Name { get; set; }

            public CompareEntry(string name)
            {
                this.Name = name;
            }

            /// <summary>
            /// Returning Name makes the compare list show each compare's name as its text.
            /// </summary>
            public override string ToString()
            {
                return this.Name;
            }
        }
    }
}
