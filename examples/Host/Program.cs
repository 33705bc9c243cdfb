// Does Excel's part for the add-in, in the Excel stand-in: loads the add-in, opens the workbook file named on
// the command line and uses it as a user would, printing one line per step with what the add-in did.
using System;
using System.IO;
using System.Linq;
using ExcelAddIn1;
using Microsoft.Office.Tools.Ribbon;
using Excel = Microsoft.Office.Interop.Excel;

internal static class Program
{
    /// <summary>
    /// Runs one simulated user action and prints any failure as a line instead of ending the run;
    /// when an exception wraps another, the inner one's type and message are printed.
    /// </summary>
    private static void Step(string name, Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            Console.WriteLine(name + " failed: " + (e.InnerException ?? e).GetType().Name + ": " + (e.InnerException ?? e).Message);
        }
    }

    private static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.WriteLine("usage: Host.exe <workbook.json>");
            return 1;
        }
        // The add-in gets a factory that wraps this same Application, so whatever it subscribes to
        // is raised by the host calls below.
        var excel = new Excel.Application();
        var factory = new Microsoft.Office.Tools.Excel.ApplicationFactory(excel);
        var addIn = new ExDEGAAddIn(factory, null);

        addIn.Load();
        Console.WriteLine("Add-in started; cell menu: " + string.Join(", ", excel.CommandBars["Cell"].Controls.Select(c => c.Caption)));

        // Single throws unless the loaded ribbons hold exactly one tab between them; Ribbon2
        // declares one, created hidden.
        var tab = addIn.LoadRibbons().OfType<RibbonBase>().SelectMany(r => r.Tabs).Single();
        Console.WriteLine("Ribbon built; tab " + tab.Label + (tab.Visible ? " shown" : " hidden"));

        var wb = excel.OpenWorkbook(args[0]);
        Console.WriteLine("Opened " + wb.Name + "; report: " + (addIn.GetReport(wb.Name) != null ? "registered" : "none")
            + "; tab " + (tab.Visible ? "shown" : "hidden"));

        // ToList copies the live sheet list, so a SheetActivate handler that adds or deletes a
        // sheet cannot break this loop.
        foreach (var sheet in wb.Worksheets.ToList())
        {
            excel.ActivateSheet(sheet);
            Console.WriteLine("Activated sheet " + sheet.Name + "; task panes: " + factory.TaskPanes.Count(p => p.Visible) + " shown");
        }

        var first = wb.Worksheets[0];
        string home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        // Text files in the Personal folder are listed before the click so that only new ones are
        // reported; a file the command overwrites under an existing name is not reported.
        var before = Directory.GetFiles(home, "*.txt");
        // The result of RightClick, which says whether a handler cancelled the cell menu, is
        // ignored: the menu item is clicked either way.
        excel.RightClick(first.UsedRange);
        excel.ClickCellMenu("Write to a Text File");
        foreach (var file in Directory.GetFiles(home, "*.txt").Except(before))
        {
            Console.WriteLine("Write to a Text File wrote " + file + ": " + File.ReadAllLines(file).Length + " lines");
        }

        // Each toggle is clicked once, in ribbon order. When its Click handler throws, Step
        // reports it and the Checked state is still printed.
        foreach (var toggle in tab.Groups.SelectMany(g => g.Items).OfType<RibbonToggleButton>())
        {
            Step("Clicking " + toggle.Label, () => toggle.PerformClick());
            Console.WriteLine("Clicked " + toggle.Label + (toggle.Checked ? " on" : " off") + "; task panes: " + factory.TaskPanes.Count(p => p.Visible) + " shown");
        }

        wb.Save();
        Console.WriteLine("Saved " + wb.FullName + "; report sheet " + (first.ProtectContents ? "protected" : "not protected"));

        excel.CloseWorkbook(wb);
        Console.WriteLine("Closed " + wb.Name + "; open workbooks: " + excel.Workbooks.Count);

        addIn.Unload();
        Console.WriteLine("Add-in shut down");
        return 0;
    }
}
