using System;
using System.Collections.Generic;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddIn1.Code
{
    /// <summary>
    /// Excel tells when a workbook is about to close but not when it has closed, because the
    /// close can still be cancelled. This watches the open workbooks and raises WorkbookClosed
    /// once a workbook that was about to close is gone, at the next workbook or sheet event.
    /// </summary>
    public class WorkbookClosedMonitor
    {
        private readonly Excel.Application application;
        private readonly List<string> closing = new List<string>();

        public event EventHandler<WorkbookClosedEventArgs> WorkbookClosed;

        public WorkbookClosedMonitor(Excel.Application application)
        {
            this.application = application;
            application.WorkbookBeforeClose += OnWorkbookBeforeClose;
            application.WorkbookActivate += wb => Check();
            application.WorkbookOpen += wb => Check();
            application.SheetActivate += sh => Check();
        }

        private void OnWorkbookBeforeClose(Excel.Workbook Wb, ref bool Cancel)
        {
            Check();
            if (!closing.Contains(Wb.Name))
            {
                closing.Add(Wb.Name);
            }
        }

        /// <summary>
        /// Raises WorkbookClosed for each workbook about to close that is no longer open.
        /// </summary>
        public void Check()
        {
            List<string> open = new List<string>();
            foreach (Excel.Workbook wb in application.Workbooks)
            {
                open.Add(wb.Name);
            }
            foreach (string name in closing.ToList())
            {
                if (!open.Contains(name))
                {
                    closing.Remove(name);
                    WorkbookClosed?.Invoke(this, new WorkbookClosedEventArgs(name));
                }
            }
        }
    }
}
