/*
 * A WPF page of analysis tools over the add-in's current report, binding to itself so its title
 * and search-text properties update the view when set from code. The gene search calls
 * FilterAllData(true), scans the report sheet's used range for the text, and turns matching sheet
 * rows into data-row offsets. If the user confirms, it maps those offsets to keys through
 * GetKeyData and passes them to FilterWithKey. Other buttons open plot and pattern windows, or
 * launch an external program while a busy indicator runs for a fixed time.
 */
using ExcelAddIn1.Control;
using ExcelAddIn1.Dialogs;
using ExcelAddIn1.ViewModel;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ExcelAddIn1.Controls
{
    /// <summary>
    /// Interaction logic for DEGAnalysisPage.xaml
    /// </summary>
    public partial class DEGAnalysisPage : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Resolved through Globals on each access, so every handler works on whichever report is
        /// current when it runs.
        /// </summary>
        BaseReport_meta report { get { return Globals.ExDEGAAddIn.CurrentReport; } }

        public string A_Controller_Title { get; set; }
        public string B_Controller_Title { get; set; }
        public string C_Controller_Title { get; set; }

        public string GeneGraphTitle { get; set; }

        private string geneSearch;

        public DEGAnalysisPage()
        {
            InitializeComponent();
            // Binding to itself lets the XAML read GeneGraphTitle and GeneSearch directly from
            // this control.
            this.DataContext = this;
            // An exception from Update, for example from a null report, is discarded so the page
            // still constructs; GeneGraphTitle then stays null.
            try
            {
                Update();
            }
            catch (Exception e)
            {
            }
        }

        void Update()
        {
            if (report.Info.ReportType.Equals("RNA"))
            {
                InitControlMenu();
            }
            else
            {
                InitControlMenu();
            }
        }

        private void InitControlMenu()
        {
            // Null when the report does not implement IReportInfo_meta, because the as-cast yields
            // null and the ?. operator short-circuits.
            GeneGraphTitle = (report as IReportInfo_meta)?.GeneGraphTitle;
            // The auto-property does not notify on its own, so the binding is told explicitly.
            OnPropertyChanged("GeneGraphTitle");

        }

        void OnScatterPlot_Click(object sender, RoutedEventArgs e)
        {
         
        }

        void OnVennDiagram_Click(object sender, RoutedEventArgs e)
        {
            Globals.ExDEGAAddIn.OpenVennDiagram();
        }

        void OnVolcanoPlot_Click(object sender, RoutedEventArgs e)
        {
            VolcanoPlotGraphTool view = new VolcanoPlotGraphTool();
            // Opened non-modally, with Excel's main window as its owner.
            System.Windows.Forms.NativeWindow owner = new System.Windows.Forms.NativeWindow();
            // The NativeWindow wraps Excel's existing window handle so it can serve as an
            // IWin32Window owner without creating a new window.
            owner.AssignHandle(new IntPtr(Globals.ExDEGAAddIn.Application.Hwnd));
            view.Show(owner);
            // Detaches the wrapper from the handle; it does not close or destroy Excel's window.
            owner.ReleaseHandle();
        }

        public string GeneSearch
        {
            get
            {
                return geneSearch;
            }
            set
            {
                geneSearch = value;
                // Notifying here lets OnGeneSearchCancel clear the bound text box just by
                // assigning an empty string.
                OnPropertyChanged("GeneSearch");
            }
        }

        void OnGeneSearch_Click(object sender, RoutedEventArgs e)
        {
            Range currentFind = null;
            Range rng = null;
            // Null or empty text returns before any Excel call, so screen updating is not touched
            // in that case.
            if (string.IsNullOrEmpty(GeneSearch))
            {
                MessageBox.Show("검색 정보를 넣어주세요.");
                return;
            }
            try
            {
                // Screen redraw is suspended for the filter and the search; the finally block
                // restores it on every exit path, including the no-match return.
                Globals.ExDEGAAddIn.Application.ScreenUpdating = false;
                report.FilterAllData(true);
                rng = report.Sheet.UsedRange;
                // When nothing matches, Find returns null and the no-match message is shown.
                currentFind = rng.Find(GeneSearch, Type.Missing, Type.Missing, XlLookAt.xlPart, Type.Missing, XlSearchDirection.xlNext, Type.Missing, Type.Missing, Type.Missing);
                if (currentFind == null)
                {
                    MessageBox.Show("매치되는 데이터가 없습니다.");
                    return;
                }

                var foundRows = new List<int>();
                // The first match's A1 address marks the end: Excel's FindNext wraps around the
                // range, so coming back to this address means every match has been visited.
                string firstAddress = currentFind.get_Address(Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing);

                do
                {
                    // Rows 1 and 2 are treated as headers; matches there are not recorded, but the
                    // loop still moves on to the next match before the address check.
                    if (currentFind.Row <= 2)
                    {
                        Range next = rng.FindNext(currentFind);
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(currentFind);
                        currentFind = next;
                        continue;
                    }

                    // Rows are stored relative to the two header rows, and a row with several
                    // matching cells is stored once: two matches in sheet row 5 give a single
                    // entry of 3.
                    if (!foundRows.Contains(currentFind.Row - 2))
                    {
                        foundRows.Add(currentFind.Row - 2);                        
                    }
                    
                    Range nextFind = rng.FindNext(currentFind);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(currentFind);
                    currentFind = nextFind;
                }
                while (currentFind.get_Address(Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing) != firstAddress);
                

                // The count is of distinct rows, not of matching cells; Yes applies the key
                // filter, No leaves the sheet as the search left it.
                var actionResult = MessageBox.Show("Match Count: " + foundRows.Count.ToString(), "찾기 결과", MessageBoxButton.YesNo);

                if (actionResult == MessageBoxResult.Yes)
                {
                    var rowArray = report.GetKeyData(false);
                    var keyList = new List<string>();
                    foreach (var row in foundRows)
                    {
                        // The stored offset counts from 1, hence the minus one: sheet row 5 gives
                        // offset 3, which reads rowArray[2].
                        keyList.Add(rowArray[row-1]);
                    }

                    report.FilterWithKey(keyList.ToArray(), true);
                }
                else
                {
                    foundRows.Clear();
                }
            }
            catch (Exception e1)
            {
                // Any COM or indexing error during the search is shown to the user instead of
                // leaving the click handler.
                MessageBox.Show(e1.Message);
            }
            finally
            {
                Globals.ExDEGAAddIn.Application.ScreenUpdating = true;
                // Earlier Ranges of the search are released as it goes; the last one and the used
                // range are released here.
                if (currentFind != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(currentFind);
                if (rng != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rng);
            }
        }

        void OnGeneSearchCancel_Click(object sender, RoutedEventArgs e)
        {
            GeneSearch = string.Empty;
            IReportController ctrlr = report as IReportController;
            ctrlr.Update(FeatureType.Both);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate first means a subscriber removed between the null check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private void Heatmap_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void DataFilter_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
             // Shown as a separate window; the page keeps no reference to it.
             ExcelAddIn1.Control.GenePatternPage Page = new ExcelAddIn1.Control.GenePatternPage();
             Page.Show();

        }

        private void GraphMenu_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

        }

        private void KEGG_Input_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void DAVID_Input_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // BarProto receives the DataTable returned by GetDataTable at the time of the click.
            BarProto page = new BarProto(report.GetDataTable());
            page.Show();
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            DataTable dataTable = report.GetDataTable();
            Worksheet worksheet = report.Sheet;
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            // This handler and button_Click_5 both open a new BarPlot_All window, one per click.
            BarPlot_All page = new BarPlot_All();
            page.Show();
        }

        private void button_Click_5(object sender, RoutedEventArgs e)
        {
            BarPlot_All page = new BarPlot_All();
            page.Show();
        }

        /// <summary>
        /// Keeps the busy indicator up for a fixed 30 seconds (30000 ms), independent of when the
        /// launched process ends.
        /// </summary>
        private void ShowWaiting()
        {
            BusyIndicator.IsBusy = true;
            BusyIndicator.BusyContent = ("Initializing...");
            // since we do not really initialize anything we'll fake every thing using the back ground worker here. 
            BackgroundWorker worker = new BackgroundWorker();

            // DoWork runs on a pool thread, so the indicator text has to be changed through the
            // Dispatcher.
            worker.DoWork += new DoWorkEventHandler((o, args) =>
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    BusyIndicator.BusyContent = ("Waiting: ");
                }));
                System.Threading.Thread.Sleep(30000);
            });

            // RunWorkerCompleted is raised on the UI thread that started the worker, so the
            // indicator can be reset directly here.
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((o, args) =>
            {
                BusyIndicator.IsBusy = false;
            });
            worker.RunWorkerAsync();
        }

        private void GraphicPlusButton_Click(object sender, RoutedEventArgs e)
        {
            // -------- GraphicPlus 연동 
            try
            {
                string path = ExDEGAAddIn.ExcelPath;
                // A fixed program path; the workbook path from ExDEGAAddIn.ExcelPath is its only
                // argument.
                string command = @"C:\ExMEGA\ExMEGAGraphicPlus.exe";

                // Quoting the path keeps it a single argument when it contains spaces;
                // UseShellExecute must be false for the stream redirection to be allowed.
                Process p = new Process()
                {
                    StartInfo = new ProcessStartInfo()
                    {
                        FileName = command,
                        Arguments = string.Format(@"""{0}""", path),
                        RedirectStandardError = true,
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        CreateNoWindow = true,
                    },
                };
                p.Start();
                // The redirected output is read and dropped, so a full pipe cannot block the tool.
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                // The indicator starts right after launch; the process itself is not awaited or
                // tracked afterward.
                ShowWaiting();
            }
            catch (Exception e1)
            {
                // Errors such as a missing executable are shown with the full exception text,
                // including the stack trace.
                MessageBox.Show(e1.ToString());
            }
        }
    }
}
