/*
 * Ties the add-in to Excel's application events and keeps per-workbook state: a report object, two
 * custom task panes and graph windows, each in a dictionary keyed by the hash code of the workbook
 * name joined with a suffix such as "|Report" or "|GoToolPane". Opening a workbook rebuilds
 * OpenReportInfo and, for a metagenome report that passes IsLORDALOR, shows a start dialog.
 * OnExDEGAStart builds and registers the report and subscribes OnSheet_Change, which undoes edits
 * to the report sheet. Saving, activation and sheet activation look the report up by workbook
 * name, and a closed workbook loses its panes. ThisAddIn_Startup wires all of these handlers and
 * the cell context menu.
 */
#pragma warning disable CS0618 // Disable Obsolete warnings
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Office = Microsoft.Office.Core;
using Excel = Microsoft.Office.Interop.Excel;
using ExcelAddIn1.Code;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;
using System.Security.Principal;
using System.Threading;
using System.Data;
using ExcelAddIn1.Dialogs;
using Microsoft.Office.Core;

namespace ExcelAddIn1 {
    public sealed partial class ExDEGAAddIn {

        /// <summary>
        /// Full path of the most recently opened workbook, set in OnApplication_WorkbookOpen; being
        /// static, it is shared and overwritten by each open, report or not.
        /// </summary>
        public static string ExcelPath = string.Empty;

        /// <summary>
        /// Keyed by the hash of bookName + "|Report", so only the workbook Name counts: two open
        /// books with the same name but different folders map to one entry.
        /// </summary>
        private Dictionary<int, BaseReport_meta> reports = new Dictionary<int, BaseReport_meta>();

        public string Version
        {
            get
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\\Microsoft\\Office\\Excel\\Addins\\ExMEGA");
                if (key != null)
                {
                    string friendlyName = key.GetValue("FriendlyName") as string;
                    key.Close();
                    return friendlyName.Remove(0, "ExMEGA ".Length);
                }
                else
                {
                    return "1.0.0.0";
                }
            }
        }

        //현재 레포트
        public BaseReport_meta CurrentReport
        {
            get
            {
                // Looked up again on every read from the active workbook, so it follows the user
                // between windows and is null for a book with no registered report.
                return GetReport(Application.ActiveWorkbook.Name);
            }
        }

        public void AddReport(string bookName, BaseReport_meta data)
        {
            string key = bookName + "|Report";
            try
            {
                // Add throws when the key exists; the catch then overwrites, so a second call for
                // the same book name replaces the earlier report.
                reports.Add(key.GetHashCode(), data);
            }
            catch (Exception ex)
            {
                reports[key.GetHashCode()] = data;
            }
        }

        /// <summary>
        /// Returns null instead of throwing for an unregistered book; callers here test the result
        /// before using it.
        /// </summary>
        public BaseReport_meta GetReport(string bookName)
        {
            string key = bookName + "|Report";
            if( reports.ContainsKey(key.GetHashCode()) == false )
            {
                return null;
            }

            return reports[key.GetHashCode()];
        }
        // 현재 열린 레포트 정보 
        public ReportInfo OpenReportInfo = null;

        /// <summary>
        /// Table from the most recent GenerateReportData call; each start replaces it.
        /// </summary>
        private DataTable originData;

        /// <summary>
        /// Task panes keyed by the hash of book name plus "|GoToolPane" or "|GoAnalysisPane";
        /// filled lazily by the pane getters and cleared per book in OnApplication_WorkbookClosed.
        /// </summary>
        private Dictionary<int, Microsoft.Office.Tools.CustomTaskPane> paneDict = new Dictionary<int, Microsoft.Office.Tools.CustomTaskPane>();

        /// <summary>
        /// Run by the start dialog: builds the report of the opened workbook, updates a report of
        /// an older layout first, reads its data and registers it under the workbook's name. The
        /// report sheet then refuses changes.
        /// </summary>
        public void OnExDEGAStart()
        {
            // Uses OpenReportInfo as last set by WorkbookOpen or data-sheet activation, so the
            // report is built for whichever book raised that event.
            BaseReport_meta report = ReportFactory.Create(OpenReportInfo);
            if (!OpenReportInfo.IsLUVCheck())
            {
                new MetaGenomUpdater(report).Make();
            }
            originData = report.GenerateReportData();
            AddReport(OpenReportInfo.Workbook.Name, report);
            // From here on each edit to this sheet runs OnSheet_Change.
            report.Sheet.Change += OnSheet_Change;
        }

        [Obsolete]
        private Excel.Workbook tmp = null;

        /// <summary>
        /// Created in ThisAddIn_Startup; its WorkbookClosed event is the signal that releases a
        /// book's panes.
        /// </summary>
        private WorkbookClosedMonitor Monitor {
            get;
            set;
        }
        /// <summary>
        /// Handles every SheetActivate. A sheet named exactly "data" or "Data" rebuilds
        /// OpenReportInfo from its parent workbook and shows both panes; any other sheet hides the
        /// active book's panes.
        /// </summary>
        private void SelectedSheet(object Sh) {
            Excel.Worksheet worksheet = (Excel.Worksheet)Sh;
            
            if( worksheet.Name == "data" || worksheet.Name == "Data")
            {
                // Built from the workbook that owns Sh.
                OpenReportInfo = new ReportInfo((Excel.Workbook)worksheet.Parent);

                // 자사 레포트가 아닐 경우 무시
                if (OpenReportInfo.IsLORDALOR())
                {
                    // Protection is reapplied each time the data sheet is activated, not only at
                    // open.
                    OpenReportInfo.Worksheet.Protect("SHEET_PROTECTION_PASSWORD");

                    // Only a report already registered under this workbook name.
                    if ((OpenReportInfo.AnalysisType == AnalysisType.MetaGenome) && GetReport(OpenReportInfo.Workbook.Name) != null)
                    {
                        #region 메타지놈 레포트 생성
                        // Each report keeps the data read at its own start.
                        BaseReport_meta data = GetReport(OpenReportInfo.Workbook.Name);
                        data.GenerateReportData3(data.GetDataTable());
                        #endregion
                    }
                }
                // Panes open for any sheet with that name, whether or not IsLORDALOR passed above.
                OpenGoToolPane();
                OpenGoAnalysisToolPane();
            }
            else
            {
                // Hiding goes through the pane getters, so activating an ordinary sheet in a book
                // with no panes first creates them, hidden.
                CloseGoToolPane();
                CloseAnalysisToolPane();
            }
        }
        private void SheetSelectionChange(object Sh, Excel.Range Target)
        {
            Excel.Worksheet worksheet = (Excel.Worksheet)Sh;
            MessageBox.Show("The value of " +
                worksheet.Name + ":");
        }

        private void ThisWorkbook_SheetChange(object Sh,
            Excel.Range Target)
        {
            Excel.Worksheet worksheet = (Excel.Worksheet)Sh;
            string address = Target.get_Address(Excel.XlReferenceStyle.xlA1);
            MessageBox.Show("The value of " + worksheet.Name + ":" +
                address + " was changed.");
        }
        #region 문서상태

        /// <summary>
        /// OnAfterSave runs only after a successful save; a failed save leaves the report
        /// untouched.
        /// </summary>
        private void Application_WorkbookAfterSave(Excel.Workbook Wb, bool Success) {

            if (Success) {
                if (GetReport(Wb.Name) != null) {
                    GetReport(Wb.Name).OnAfterSave();
                }
            }
        }

        private void Application_WorkbookBeforeSave(Excel.Workbook Wb, bool SaveAsUI, ref bool Cancel) {

            // An exception from OnBeforeSave cancels the save and shows a message, so the report's
            // hook can block a save by throwing.
            try {
                if (GetReport(Wb.Name) != null) {
                    GetReport(Wb.Name).OnBeforeSave();
                }
            }
            catch (Exception ex) {
                MessageBox.Show("샘플랩 레포트 보안 규정에 따라 저장되지 않습니다.\n샘플랩에 문의 해주시기 바랍니다.", "lordaLor");
                Cancel = true;
            }
            
        }

        private void Application_WorkbookBeforeClose(Excel.Workbook Wb, ref bool Cancel) {
        }

        private void Application_AfterCalculate() {

        }

        #endregion
        private void OnApplication_WorkbookClosed(object sender , WorkbookClosedEventArgs e  ) {
            // Must match the key format used by GoToolPane, GoAnalysisToolPane, GetGOTool and
            // GetAnalysisTool; both panes of the book are removed.
            foreach (string key in new[] { e.Name + "|GoToolPane", e.Name + "|GoAnalysisPane" })
            {
                if (paneDict.ContainsKey(key.GetHashCode()))
                {
                    // The pane leaves CustomTaskPanes before its key is dropped, so a book
                    // reopened under the same name gets a new pane from the getter.
                    CustomTaskPanes.Remove(paneDict[key.GetHashCode()]);
                    paneDict.Remove(key.GetHashCode());
                }
            }
            return;
        }
        /// <summary>
        /// Every opened workbook replaces OpenReportInfo and ExcelPath, including books that are
        /// not reports.
        /// </summary>
        private void OnApplication_WorkbookOpen( Excel.Workbook Wb)
        {
            // Workbook 상태 분석
            OpenReportInfo = new ReportInfo(Wb);

            // A book a.xlsx in folder C:\Data gives C:\Data\a.xlsx; a book with an empty Path
            // yields just a backslash and the name.
            ExcelPath = Wb.Path + "\\" + Wb.Name;

            // 자사 레포트가 아닐 경우 무시
            tmp = Wb;
            if (OpenReportInfo.IsLORDALOR())
            {
                OpenReportInfo.Worksheet.Protect("SHEET_PROTECTION_PASSWORD");

                // SingleCell reports are protected but get no dialog and no panes.
                if (OpenReportInfo.ReportType != ReportType.SingleCell)
                {
                    // 메타지놈 
                    if (OpenReportInfo.AnalysisType == AnalysisType.MetaGenome)
                    {
                        #region 메타

                        ExcelAddIn1.Control.ExDEGADlg startDialog = new ExcelAddIn1.Control.ExDEGADlg();
                        Code.WPFUtils.CenterWpfWindowInExcel(startDialog);

                        // ShowDialog returns a nullable bool; panes open only when the dialog
                        // closes with true.
                        if (startDialog.ShowDialog().Value)
                        {
                            OpenGoToolPane();
                            OpenGoAnalysisToolPane();
                        }
                        #endregion
                    }

                }

            }
        }

        /// <summary>
        /// Like OpenGoAnalysisToolPane but 500 wide and without ticking the ribbon's DEGTool
        /// toggle.
        /// </summary>
        private void OpenGoAnalysisToolPane_Metagenome()
        {
            GoAnalysisToolPane.DockPosition = Office.MsoCTPDockPosition.msoCTPDockPositionRight;
            GoAnalysisToolPane.Width = 500;
            GoAnalysisToolPane.Visible = true;
        }
        /// <summary>
        /// Like OpenGoToolPane but without setting the width, so the pane keeps its current one.
        /// </summary>
        private void OpenGoToolPane_Metagenome()
        {
            GoToolPane.DockPosition = Office.MsoCTPDockPosition.msoCTPDockPositionLeft;
            GoToolPane.Visible = true;
            Globals.Ribbons.Ribbon2.GOTool.Checked = true;
        }

        /// <summary>
        /// Shows ribbon tab "Tab1" only for a book whose registered report has IsOpenSuccessed
        /// true, and hides it otherwise; the loop stops at the first tab with that name.
        /// </summary>
        private void OnApplication_WorkbookActivate( Excel.Workbook Wb)
        {
            // 열린 레포트가 아닐 경우 리본 탭 숨기기
            var r = GetReport(Wb.Name);
            if ( r != null && r.IsOpenSuccessed )
            {
                foreach (Microsoft.Office.Tools.Ribbon.RibbonTab tab in Globals.Ribbons.Ribbon2.Tabs)
                {
                    if (tab.Name.Equals("Tab1"))
                    {
                        tab.Visible = true;
                        break;
                    }
                }
            }
           else
            {
                foreach (Microsoft.Office.Tools.Ribbon.RibbonTab tab in Globals.Ribbons.Ribbon2.Tabs)
                {
                    if (tab.Name.Equals("Tab1"))
                    {
                        tab.Visible = false;
                        break;
                    }
                }
            }
        }

        private void OnSheet_Change(Excel.Range Target) {
            // 알림 이벤트 정지
            try {
                // Events are off while undoing so the Undo's own change doesn't raise this handler
                // again; finally turns them back on even when Undo throws.
                Application.EnableEvents = false;

                // 현재 변경된 사항에 대한 이전 행동을 취소
                Application.Undo();
                MessageBox.Show("제공된 레포트는 데이터 안정성을 위해 변경 될 수 없습니다.", "샘플랩");
            }
            catch(Exception ex) {
                MessageBox.Show(ex.Message);
            }
            finally {
                // 알림 이벤트 시작
                Application.EnableEvents = true;
            }
            
                
        }
        /// <summary>
        /// Subscribes the application events, the close monitor and the menu button;
        /// ThisAddIn_Shutdown detaches the same handlers.
        /// </summary>
        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            Application.WorkbookOpen += OnApplication_WorkbookOpen;
            Application.WorkbookActivate += OnApplication_WorkbookActivate;
            Application.SheetActivate += SelectedSheet;
            Application.WorkbookBeforeSave += Application_WorkbookBeforeSave;
            Application.WorkbookAfterSave += Application_WorkbookAfterSave;
            Application.WorkbookBeforeClose += Application_WorkbookBeforeClose;
            Application.AfterCalculate += Application_AfterCalculate;
            Application.SheetBeforeRightClick += Application_SheetBeforeRightClick;

            // The monitor reports a closed book only by name, through
            // WorkbookClosedEventArgs.Name, which is then matched against pane keys.
            Monitor = new WorkbookClosedMonitor(Application);
            Monitor.WorkbookClosed += OnApplication_WorkbookClosed;

            // Must run before the Click subscription below, since it is what creates writeToText.
            DefineShortcutMenu();
            writeToText.Click += writeToText_Click;
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            writeToText.Click -= writeToText_Click;
            Monitor.WorkbookClosed -= OnApplication_WorkbookClosed;

            Application.WorkbookOpen -= OnApplication_WorkbookOpen;
            Application.WorkbookActivate -= OnApplication_WorkbookActivate;
            Application.SheetActivate -= SelectedSheet;
            Application.WorkbookBeforeSave -= Application_WorkbookBeforeSave;
            Application.WorkbookAfterSave -= Application_WorkbookAfterSave;
            Application.WorkbookBeforeClose -= Application_WorkbookBeforeClose;
            Application.AfterCalculate -= Application_AfterCalculate;
            Application.SheetBeforeRightClick -= Application_SheetBeforeRightClick;
        }

        #region VSTO에서 생성한 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다.
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
        /// </summary>
        private void InternalStartup() {
            // InternalStartup runs from FinishInitialization before OnStartup, so these handlers
            // are in place when Startup fires.
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        #endregion
        /// <summary>
        /// Creates one GeneGroupPane per active workbook name on first access, attached to the
        /// active window; each read re-reads the active workbook, so consecutive uses refer to
        /// whichever book is active at that moment.
        /// </summary>
        public Microsoft.Office.Tools.CustomTaskPane GoToolPane
        {
            get
            {
                string key = Application.ActiveWorkbook.Name + "|GoToolPane";
                if (paneDict.ContainsKey(key.GetHashCode()) == false )
                {
                    paneDict[key.GetHashCode()] = CustomTaskPanes.Add(new ExcelAddIn1.TaskPane.GeneGroupPane(), " ", Application.ActiveWindow);
                }
                return paneDict[key.GetHashCode()];
            }
        }

        /// <summary>
        /// Same key as GoToolPane, so both return the same pane; a null or empty bookName means the
        /// active book, and a pane created for another name is still attached to the active window.
        /// </summary>
        public ExcelAddIn1.TaskPane.GeneGroupPane GetGOTool(string bookName = "")
        {
            string key = (string.IsNullOrEmpty(bookName) ? Application.ActiveWorkbook.Name : bookName) + "|GoToolPane";
            if (paneDict.ContainsKey(key.GetHashCode()) == false)
            {
                paneDict[key.GetHashCode()] = CustomTaskPanes.Add(new ExcelAddIn1.TaskPane.GeneGroupPane(), " ", Application.ActiveWindow);
            }
            return paneDict[key.GetHashCode()].Control as TaskPane.GeneGroupPane;
        }

        /// <summary>
        /// Docks left, shows, sets width 300 and ticks the GOTool ribbon toggle; each GoToolPane
        /// read repeats the dictionary lookup.
        /// </summary>
        public void OpenGoToolPane()
        {
            GoToolPane.DockPosition = Office.MsoCTPDockPosition.msoCTPDockPositionLeft;
            GoToolPane.Visible = true;
            GoToolPane.Width = 300;
            Globals.Ribbons.Ribbon2.GOTool.Checked = true;
        }
        /// <summary>
        /// Only hides the pane; it stays in paneDict until its workbook closes.
        /// </summary>
        public void CloseGoToolPane()
        {
            GoToolPane.Visible = false;
        }

        /// <summary>
        /// Counterpart of GoToolPane with suffix "|GoAnalysisPane" and a GOAnalysisToolPane
        /// control.
        /// </summary>
        public Microsoft.Office.Tools.CustomTaskPane GoAnalysisToolPane
        {
            get
            {
                string key = Application.ActiveWorkbook.Name + "|GoAnalysisPane";
                if (paneDict.ContainsKey(key.GetHashCode()) == false)
                {
                    paneDict[key.GetHashCode()] = CustomTaskPanes.Add(new ExcelAddIn1.TaskPane.GOAnalysisToolPane(), " ", Application.ActiveWindow);
                }

                return paneDict[key.GetHashCode()];
            }
        }

        public ExcelAddIn1.TaskPane.GOAnalysisToolPane GetAnalysisTool(string bookName = "")
        {
            string key = (string.IsNullOrEmpty(bookName) ? Application.ActiveWorkbook.Name : bookName) + "|GoAnalysisPane";
            if (paneDict.ContainsKey(key.GetHashCode()) == false)
            {
                paneDict[key.GetHashCode()] = CustomTaskPanes.Add(new ExcelAddIn1.TaskPane.GOAnalysisToolPane(), " ", Application.ActiveWindow);
            }
            return paneDict[key.GetHashCode()].Control as TaskPane.GOAnalysisToolPane;
        }

        /// <summary>
        /// Docks right at width 300 and ticks the ribbon's DEGTool toggle.
        /// </summary>
        public void OpenGoAnalysisToolPane()
        {
            GoAnalysisToolPane.DockPosition = Office.MsoCTPDockPosition.msoCTPDockPositionRight;
            GoAnalysisToolPane.Width = 300;
            GoAnalysisToolPane.Visible = true;
            Globals.Ribbons.Ribbon2.DEGTool.Checked = true;
        }
        public void CloseAnalysisToolPane()
        {
            GoAnalysisToolPane.Visible = false;
        }

        /// <summary>
        /// Graph windows keyed by the hash of book name plus "|GeneGraph" or "|VennDiagram";
        /// entries leave only through ClosedTool.
        /// </summary>
        private Dictionary<int, Form> graphDict = new Dictionary<int, Form>();

        public Dialogs.GeneGraphTool GeneGraph
        {
            get
            {
                string key = Application.ActiveWorkbook.Name + "|GeneGraph";
                if (graphDict.ContainsKey(key.GetHashCode()) == false)
                {
                    // The tool gets the full key string, such as "Book1.xlsx|GeneGraph";
                    // ClosedTool hashes its argument the same way, so it must receive that exact
                    // string to drop the entry.
                    graphDict[key.GetHashCode()] = new Dialogs.GeneGraphTool(key);
                }
                return graphDict[key.GetHashCode()] as Dialogs.GeneGraphTool;
            }
        }
        public void ClosedTool(string name)
        {
            graphDict.Remove(name.GetHashCode());
        }

        /// <summary>
        /// Only reports implementing IReportGeneGraph are graphed; others get a message. A new
        /// model is built each call and set on the book's existing window, and Show is skipped when
        /// it is already visible.
        /// </summary>
        public void OpenGeneGraph(List<string> geneList)
        {
            var reportGeneGraph = CurrentReport as IReportGeneGraph;
            if( reportGeneGraph == null)
            {
                MessageBox.Show("이 레포트는 유전자 그래프가 지원되지 않습니다.", "ExMEGA");
                return;
            }

            var gObj = new BaseGeneGraphModel(CurrentReport);

            foreach (var gene in geneList)
                gObj.AddGene(gene);

            GeneGraph.SetModel(gObj);

            if (GeneGraph.Visible == false)
                GeneGraph.Show(Application.ActiveWindow as IWin32Window);
        }

        public VennGraphTool VennDiagram
        {
            get
            {
                string key = Application.ActiveWorkbook.Name + "|VennDiagram";
                if (graphDict.ContainsKey(key.GetHashCode()) == false)
                {
                    graphDict[key.GetHashCode()] =  new Dialogs.VennGraphTool(key); 
                }
                return graphDict[key.GetHashCode()] as Dialogs.VennGraphTool;
            }
        }

        /// <summary>
        /// Shows the active book's Venn window, creating it on first use; an already visible window
        /// is left as is.
        /// </summary>
        public void OpenVennDiagram()
        {

            if (VennDiagram.Visible == false)
                VennDiagram.Show(Application.ActiveWindow as IWin32Window);
        }

        /// <summary>
        /// Range under the last right-click, set in Application_SheetBeforeRightClick and read when
        /// the menu button is clicked.
        /// </summary>
        private Excel.Range selectedCells;
        private Office.CommandBarButton writeToText;
        private Office.CommandBarControl split;

        [Obsolete]
        private void writeToText_Click(Office.CommandBarButton Ctrl,
            ref Boolean CancelDefault)
        {
            try
            {
                DateTime dt = DateTime.Now;
                // Day, full month name, year, then 12-hour time with dots, used as the file name
                // in the user's documents folder.
                string date = dt.ToString("dMMMMyyyy_hh.mm.ss");

                string path = Environment.GetFolderPath
                    (Environment.SpecialFolder.Personal) + @"\\" + date + ".txt";

                StreamWriter writeText = new StreamWriter(path);
                // One line per cell of the right-clicked range; cells whose Value2 is null are
                // skipped, and any error is shown in a message box instead of propagating.
                foreach (Excel.Range cells in selectedCells.Cells)
                {
                    if(cells.Value2!=null)
                    writeText.WriteLine(cells.Value2.ToString());
                }
                writeText.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }


        [Obsolete]
        private void Application_SheetBeforeRightClick(object Sh,
            Excel.Range Target, ref bool Cancel)
        {
            selectedCells = Target;
        }

        /// <summary>
        /// Adds a button and a popup at position 1 of the "Cell" context menu with the temporary
        /// flag set; the popup, inserted second at the same position, ends up above the button.
        /// </summary>
        [Obsolete]
        private void DefineShortcutMenu()
        {

            //Add the first command item.
            Office.MsoControlType oControlType
                = Office.MsoControlType.msoControlButton;

            this.writeToText
                = (Office.CommandBarButton)this.Application
                .CommandBars["Cell"].Controls.Add(oControlType,
                this.missing, this.missing, 1, true);

            writeToText.Style = Office.MsoButtonStyle.msoButtonCaption;
            writeToText.Caption = "Write to a Text File";
            writeToText.Tag = "0";

            //Add the second command item with many subitems.
            Office.MsoControlType oControlPopUpType
                = Office.MsoControlType.msoControlPopup;

            this.split
                 = (Office.CommandBarPopup)this.Application
                 .CommandBars["Cell"].Controls.Add(oControlPopUpType,
                 this.missing, this.missing, 1, true);

            split.Caption = "lordalor";
            split.Tag = "1";

        }
    }
}
