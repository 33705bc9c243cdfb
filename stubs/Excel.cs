// Stand-in for Microsoft Excel and its interop assembly (Microsoft.Office.Interop.Excel), which cannot be had here.
// A plain in-memory spreadsheet host: workbooks read from and saved to a JSON file
// {"Sheets":[{"Name":..., "Cells":[[row1...],[row2...]], "CustomProperties":{name: value}}]},
// cells, used range, Find/FindNext, AutoFilter with hidden rows, custom properties, protection as a flag,
// and the Application / Worksheet events. The host's own part (opening, activating, right-clicking,
// editing, saving, closing) is a public call on Application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using HarmonyLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlLookAt { xlWhole = 1, xlPart = 2 }
    public enum XlSearchDirection { xlNext = 1, xlPrevious = 2 }
    public enum XlAutoFilterOperator { xlAnd = 1, xlOr = 2, xlTop10Items = 3, xlBottom10Items = 4, xlTop10Percent = 5, xlBottom10Percent = 6, xlFilterValues = 7 }
    public enum XlCellType { xlCellTypeConstants = 2, xlCellTypeBlanks = 4, xlCellTypeLastCell = 11, xlCellTypeVisible = 12 }
    public enum XlReferenceStyle { xlA1 = 1, xlR1C1 = -4150 }
    public enum XlSheetVisibility { xlSheetVisible = -1, xlSheetHidden = 0, xlSheetVeryHidden = 2 }

    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookActivateEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookDeactivateEventHandler(Workbook Wb);
    public delegate void AppEvents_SheetActivateEventHandler(object Sh);
    public delegate void AppEvents_SheetChangeEventHandler(object Sh, Range Target);
    public delegate void AppEvents_WorkbookBeforeSaveEventHandler(Workbook Wb, bool SaveAsUI, ref bool Cancel);
    public delegate void AppEvents_WorkbookAfterSaveEventHandler(Workbook Wb, bool Success);
    public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);
    public delegate void AppEvents_AfterCalculateEventHandler();
    public delegate void AppEvents_SheetBeforeRightClickEventHandler(object Sh, Range Target, ref bool Cancel);
    public delegate void DocEvents_ChangeEventHandler(Range Target);

    /// <summary>The running spreadsheet program: its workbooks, the active window and the events.</summary>
    public class Application
    {
        private readonly List<Workbook> workbooks = new List<Workbook>();
        private Action lastUndo;

        static Application()
        {
            ComObjects.Register();
        }

        public Application()
        {
            CommandBars = new Microsoft.Office.Core.CommandBars();
            ActiveWindow = new Window();
        }

        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        public event AppEvents_WorkbookActivateEventHandler WorkbookActivate;
        public event AppEvents_WorkbookDeactivateEventHandler WorkbookDeactivate;
        public event AppEvents_SheetActivateEventHandler SheetActivate;
        public event AppEvents_SheetChangeEventHandler SheetChange;
        public event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
        public event AppEvents_WorkbookAfterSaveEventHandler WorkbookAfterSave;
        public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        public event AppEvents_AfterCalculateEventHandler AfterCalculate;
        public event AppEvents_SheetBeforeRightClickEventHandler SheetBeforeRightClick;

        public IReadOnlyList<Workbook> Workbooks { get { return workbooks; } }
        public Workbook ActiveWorkbook { get; private set; }
        public Worksheet ActiveSheet { get { return ActiveWorkbook?.ActiveSheet; } }
        public Window ActiveWindow { get; private set; }
        public Microsoft.Office.Core.CommandBars CommandBars { get; private set; }
        public bool ScreenUpdating { get; set; } = true;
        public bool EnableEvents { get; set; } = true;
        /// <summary>
        /// Always 0 in this stub, whereas Excel returns the handle of its main window.
        /// </summary>
        public int Hwnd { get { return 0; } }
        public bool Quitted { get; private set; }

        /// <summary>Where the host reports a failing event handler; the console by default.</summary>
        public TextWriter Log { get; set; } = Console.Out;

        /// <summary>Undoes the last cell edit made through <see cref="Edit"/>.</summary>
        public void Undo()
        {
            var undo = lastUndo;
            lastUndo = null;
            undo?.Invoke();
        }

        public void Quit()
        {
            // Quit here only sets Quitted: books stay open and no events are raised, whereas Excel
            // closes its workbooks and exits.
            Quitted = true;
        }

        // ---- The host's part ----

        /// <summary>Opens a workbook file as Excel does: WorkbookOpen, then the book is activated.</summary>
        public Workbook OpenWorkbook(string path)
        {
            var workbook = Workbook.Load(this, path);
            workbooks.Add(workbook);
            Raise(() => WorkbookOpen?.Invoke(workbook));
            Activate(workbook);
            return workbook;
        }

        public void Activate(Workbook workbook)
        {
            if (ActiveWorkbook == workbook)
                return;
            if (ActiveWorkbook != null)
            {
                var old = ActiveWorkbook;
                Raise(() => WorkbookDeactivate?.Invoke(old));
            }
            ActiveWorkbook = workbook;
            Raise(() => WorkbookActivate?.Invoke(workbook));
        }

        public void ActivateSheet(Worksheet sheet)
        {
            Activate(sheet.Parent);
            sheet.Parent.ActiveSheet = sheet;
            Raise(() => SheetActivate?.Invoke(sheet));
        }

        /// <summary>A right-click on a range; true when no handler cancelled the cell menu.</summary>
        public bool RightClick(Range target)
        {
            ActivateSheet(target.Worksheet);
            bool cancel = false;
            Raise(() => SheetBeforeRightClick?.Invoke(target.Worksheet, target, ref cancel));
            return !cancel;
        }

        /// <summary>A click on the cell menu item with this caption.</summary>
        public void ClickCellMenu(string caption)
        {
            var button = CommandBars["Cell"].Controls.OfType<Microsoft.Office.Core.CommandBarButton>().First(b => b.Caption == caption);
            Raise(() => button.OnClick());
        }

        /// <summary>The user types a value into a cell: the edit can be undone, and Change is raised.</summary>
        public void Edit(Range cell, object value)
        {
            var sheet = cell.Worksheet;
            int row = cell.Row, column = cell.Column;
            object old = sheet.GetValue(row, column);
            sheet.SetValue(row, column, value);
            lastUndo = () => sheet.SetValue(row, column, old);
            RaiseChange(cell);
        }

        internal void RaiseChange(Range target)
        {
            Raise(() => target.Worksheet.OnChange(target));
            Raise(() => SheetChange?.Invoke(target.Worksheet, target));
        }

        internal bool BeforeSave(Workbook workbook)
        {
            bool cancel = false;
            Raise(() => WorkbookBeforeSave?.Invoke(workbook, false, ref cancel));
            return !cancel;
        }

        internal void AfterSave(Workbook workbook, bool success)
        {
            Raise(() => WorkbookAfterSave?.Invoke(workbook, success));
        }

        /// <summary>Closes a workbook as Excel does: WorkbookBeforeClose may cancel it; else the next book is activated.</summary>
        public bool CloseWorkbook(Workbook workbook)
        {
            bool cancel = false;
            Raise(() => WorkbookBeforeClose?.Invoke(workbook, ref cancel));
            if (cancel)
                return false;
            if (ActiveWorkbook == workbook)
                Raise(() => WorkbookDeactivate?.Invoke(workbook));
            workbooks.Remove(workbook);
            if (ActiveWorkbook == workbook)
            {
                ActiveWorkbook = null;
                if (workbooks.Count > 0)
                    Activate(workbooks[workbooks.Count - 1]);
            }
            return true;
        }

        /// <summary>
        /// Only raises AfterCalculate, since cells here hold no formulas; Excel recalculates its
        /// formulas first.
        /// </summary>
        public void Calculate()
        {
            Raise(() => AfterCalculate?.Invoke());
        }

        /// <summary>Runs event handlers unless events are off; a handler that throws is reported and the host goes on.</summary>
        internal void Raise(Action raise)
        {
            if (!EnableEvents)
                return;
            try
            {
                raise();
            }
            catch (Exception e)
            {
                Log?.WriteLine("Handler failed: " + (e.InnerException ?? e).GetType().Name + ": " + (e.InnerException ?? e).Message);
            }
        }
    }

    public class Window
    {
        public bool FreezePanes { get; set; }
    }

    public class Workbook
    {
        private readonly List<Worksheet> sheets = new List<Worksheet>();

        internal Workbook(Application application, string fullName)
        {
            Application = application;
            FullName = fullName;
        }

        public Application Application { get; private set; }
        public string FullName { get; private set; }
        public string Name { get { return System.IO.Path.GetFileName(FullName); } }
        public string Path { get { return System.IO.Path.GetDirectoryName(FullName); } }
        public IReadOnlyList<Worksheet> Worksheets { get { return sheets; } }
        public IReadOnlyList<Worksheet> Sheets { get { return sheets; } }
        public Worksheet ActiveSheet { get; internal set; }
        /// <summary>
        /// Saved is never set to false in this stub, so edits leave it true; Excel clears it
        /// whenever the book changes.
        /// </summary>
        public bool Saved { get; private set; } = true;

        public Worksheet AddSheet(string name)
        {
            var sheet = new Worksheet(this, name);
            sheets.Add(sheet);
            if (ActiveSheet == null)
                ActiveSheet = sheet;
            return sheet;
        }

        internal void Remove(Worksheet sheet)
        {
            sheets.Remove(sheet);
            if (ActiveSheet == sheet)
                ActiveSheet = sheets.FirstOrDefault();
        }

        internal static Workbook Load(Application application, string path)
        {
            var workbook = new Workbook(application, System.IO.Path.GetFullPath(path));
            var file = JObject.Parse(File.ReadAllText(path));
            foreach (JObject jsheet in file["Sheets"] ?? new JArray())
            {
                var sheet = workbook.AddSheet((string)jsheet["Name"]);
                var rows = jsheet["Cells"] as JArray ?? new JArray();
                for (int r = 0; r < rows.Count; r++)
                {
                    var cells = rows[r] as JArray ?? new JArray();
                    for (int c = 0; c < cells.Count; c++)
                    {
                        var token = cells[c];
                        object value = token.Type == JTokenType.Integer || token.Type == JTokenType.Float ? (object)(double)token
                            : token.Type == JTokenType.Boolean ? (object)(bool)token
                            : token.Type == JTokenType.Null ? null : (object)token.ToString();
                        sheet.SetValue(r + 1, c + 1, value);
                    }
                }
                var properties = jsheet["CustomProperties"] as JObject;
                if (properties != null)
                    foreach (var p in properties.Properties())
                        sheet.CustomProperties.Add(p.Name, p.Value.Type == JTokenType.String ? (object)(string)p.Value : p.Value.ToString());
            }
            return workbook;
        }

        /// <summary>Saves as Excel does: WorkbookBeforeSave may cancel it, then the file is written and WorkbookAfterSave raised.</summary>
        public void Save()
        {
            if (!Application.BeforeSave(this))
                return;
            var jsheets = new JArray();
            foreach (var sheet in sheets)
            {
                var used = sheet.UsedRange;
                var rows = new JArray();
                for (int r = 1; r <= used.Row + used.Rows.Count - 1; r++)
                {
                    var cells = new JArray();
                    for (int c = 1; c <= used.Column + used.Columns.Count - 1; c++)
                        cells.Add(sheet.GetValue(r, c) == null ? JValue.CreateNull() : new JValue(sheet.GetValue(r, c)));
                    rows.Add(cells);
                }
                var properties = new JObject();
                foreach (CustomProperty p in sheet.CustomProperties)
                    properties[p.Name] = p.Value == null ? JValue.CreateNull() : new JValue(p.Value);
                jsheets.Add(new JObject { ["Name"] = sheet.Name, ["Cells"] = rows, ["CustomProperties"] = properties });
            }
            File.WriteAllText(FullName, new JObject { ["Sheets"] = jsheets }.ToString(Formatting.Indented));
            Saved = true;
            Application.AfterSave(this, true);
        }
    }

    public class Worksheet
    {
        public const int MaxRows = 1048576;
        public const int MaxColumns = 16384;

        private readonly Dictionary<long, object> cells = new Dictionary<long, object>();
        private readonly HashSet<int> hiddenRows = new HashSet<int>();
        private Range filterRange;
        private readonly Dictionary<int, Func<object, bool>> filters = new Dictionary<int, Func<object, bool>>();

        internal Worksheet(Workbook parent, string name)
        {
            Parent = parent;
            Name = name;
            CustomProperties = new CustomProperties();
            Range = new RangeIndexer(this);
        }

        public event DocEvents_ChangeEventHandler Change;

        public Workbook Parent { get; private set; }
        public Application Application { get { return Parent.Application; } }
        public string Name { get; set; }
        public CustomProperties CustomProperties { get; private set; }
        public XlSheetVisibility Visible { get; set; } = XlSheetVisibility.xlSheetVisible;
        public bool ProtectContents { get; private set; }
        public RangeIndexer Range { get; private set; }

        public Range Cells { get { return new Range(this, 1, 1, MaxRows, MaxColumns); } }

        /// <summary>From A1 to the last used cell.</summary>
        public Range UsedRange
        {
            get
            {
                // The used range here always starts at A1; Excel's starts at the first used cell,
                // so its Row and Column can be greater than 1.
                int lastRow = 1, lastColumn = 1;
                foreach (var key in cells.Keys)
                {
                    lastRow = Math.Max(lastRow, (int)(key / (MaxColumns + 1)));
                    lastColumn = Math.Max(lastColumn, (int)(key % (MaxColumns + 1)));
                }
                return new Range(this, 1, 1, lastRow, lastColumn);
            }
        }

        public void Protect(object Password = null, object DrawingObjects = null, object Contents = null, object Scenarios = null,
            object UserInterfaceOnly = null, object AllowFormattingCells = null, object AllowFormattingColumns = null,
            object AllowFormattingRows = null, object AllowInsertingColumns = null, object AllowInsertingRows = null,
            object AllowInsertingHyperlinks = null, object AllowDeletingColumns = null, object AllowDeletingRows = null,
            object AllowSorting = null, object AllowFiltering = null, object AllowUsingPivotTables = null)
        {
            // Every argument, the password included, is ignored here; Excel keeps the password and
            // the Allow options, and sets ProtectContents only when Contents is true, its default.
            ProtectContents = true;
        }

        public void Unprotect(object Password = null)
        {
            // The password is ignored here; Excel fails when the sheet was protected with a
            // password that does not match.
            ProtectContents = false;
        }

        /// <summary>Whether the sheet has an AutoFilter; setting false removes it and shows every row.</summary>
        public bool AutoFilterMode
        {
            get { return filterRange != null; }
            set
            {
                if (value)
                    return;
                filterRange = null;
                filters.Clear();
                hiddenRows.Clear();
            }
        }

        public void Delete()
        {
            // Removes the sheet with no prompt and no check; Excel refuses to delete a workbook's
            // last visible sheet.
            Parent.Remove(this);
        }

        public bool IsRowHidden(int row)
        {
            return hiddenRows.Contains(row);
        }

        internal void OnChange(Range target)
        {
            Change?.Invoke(target);
        }

        internal object GetValue(int row, int column)
        {
            object value;
            return cells.TryGetValue(Key(row, column), out value) ? value : null;
        }

        internal void SetValue(int row, int column, object value)
        {
            if (value == null || (value is string && (string)value == string.Empty))
                cells.Remove(Key(row, column));
            else
                cells[Key(row, column)] = value;
        }

        private static long Key(int row, int column)
        {
            return (long)row * (MaxColumns + 1) + column;
        }

        internal void AutoFilter(Range range, int field, Func<object, bool> criteria)
        {
            if (filterRange == null || !filterRange.SameArea(range))
            {
                filters.Clear();
                filterRange = range;
            }
            if (criteria == null)
                filters.Remove(field);
            else
                filters[field] = criteria;

            hiddenRows.Clear();
            int top = range.Row, left = range.Column;
            for (int row = top + 1; row < top + range.Rows.Count; row++)
            {
                foreach (var f in filters)
                {
                    if (!f.Value(GetValue(row, left + f.Key - 1)))
                    {
                        hiddenRows.Add(row);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>The indexed Worksheet.Range[Cell1, Cell2] property.</summary>
    public class RangeIndexer
    {
        private readonly Worksheet sheet;

        internal RangeIndexer(Worksheet sheet)
        {
            this.sheet = sheet;
        }

        public Range this[object Cell1, object Cell2 = null]
        {
            get
            {
                var first = (Range)Cell1;
                var last = Cell2 as Range ?? first;
                return new Range(sheet, Math.Min(first.Row, last.Row), Math.Min(first.Column, last.Column),
                    Math.Max(first.Row, last.Row), Math.Max(first.Column, last.Column));
            }
        }
    }

    /// <summary>One or more rectangular areas of cells on a sheet.</summary>
    public class Range : IEnumerable
    {
        private enum Counting { Cells, Rows, Columns }

        // Each area: top row, left column, bottom row, right column.
        private readonly List<int[]> areas;
        private readonly Counting counting;
        private static readonly Dictionary<Worksheet, FindSettings> lastFind = new Dictionary<Worksheet, FindSettings>();

        private class FindSettings
        {
            public Range Range;
            public string What;
            public bool Whole;
        }

        static Range()
        {
            ComObjects.Register();
        }

        internal Range(Worksheet sheet, int top, int left, int bottom, int right)
            : this(sheet, new List<int[]> { new[] { top, left, bottom, right } }, Counting.Cells)
        {
        }

        private Range(Worksheet sheet, List<int[]> areas, Counting counting)
        {
            Worksheet = sheet;
            this.areas = areas;
            this.counting = counting;
        }

        public Worksheet Worksheet { get; private set; }
        public Application Application { get { return Worksheet.Application; } }
        public int Row { get { return areas[0][0]; } }
        public int Column { get { return areas[0][1]; } }
        public Range Rows { get { return new Range(Worksheet, areas, Counting.Rows); } }
        public Range Columns { get { return new Range(Worksheet, areas, Counting.Columns); } }
        public Range Cells { get { return new Range(Worksheet, areas, Counting.Cells); } }
        public int AreaCount { get { return areas.Count; } }

        public int Count
        {
            get
            {
                // Rows.Count and Columns.Count add up every area here, whereas Excel counts only
                // the first area for these two.
                if (counting == Counting.Rows)
                    return areas.Sum(a => a[2] - a[0] + 1);
                if (counting == Counting.Columns)
                    return areas.Sum(a => a[3] - a[1] + 1);
                return areas.Sum(a => (a[2] - a[0] + 1) * (a[3] - a[1] + 1));
            }
        }

        /// <summary>The cell at (row, column) counted from this range's top-left cell.</summary>
        public Range this[object RowIndex, object ColumnIndex]
        {
            get
            {
                int row = Row + Convert.ToInt32(RowIndex) - 1;
                int column = Column + Convert.ToInt32(ColumnIndex) - 1;
                return new Range(Worksheet, row, column, row, column);
            }
        }

        private IEnumerable<int[]> CellPositions()
        {
            foreach (var a in areas)
                for (int r = a[0]; r <= a[2]; r++)
                    for (int c = a[1]; c <= a[3]; c++)
                        yield return new[] { r, c };
        }

        public IEnumerator GetEnumerator()
        {
            foreach (var p in CellPositions())
                yield return new Range(Worksheet, p[0], p[1], p[0], p[1]);
        }

        /// <summary>
        /// One cell: its value. One area: a 1-based object[rows, columns]. Several areas: every cell
        /// of every area, in order, as a 1-based object[count, 1].
        /// </summary>
        public object Value2
        {
            get
            {
                // For a range of several areas this stub returns every cell; Excel returns only
                // the values of the first area.
                if (areas.Count == 1 && Count == 1)
                    return Worksheet.GetValue(Row, Column);
                if (areas.Count == 1)
                {
                    var a = areas[0];
                    var values = (object[,])Array.CreateInstance(typeof(object), new[] { a[2] - a[0] + 1, a[3] - a[1] + 1 }, new[] { 1, 1 });
                    for (int r = a[0]; r <= a[2]; r++)
                        for (int c = a[1]; c <= a[3]; c++)
                            values[r - a[0] + 1, c - a[1] + 1] = Worksheet.GetValue(r, c);
                    return values;
                }
                var all = CellPositions().ToList();
                var list = (object[,])Array.CreateInstance(typeof(object), new[] { all.Count, 1 }, new[] { 1, 1 });
                for (int i = 0; i < all.Count; i++)
                    list[i + 1, 1] = Worksheet.GetValue(all[i][0], all[i][1]);
                return list;
            }
            set
            {
                var array = value as object[,];
                foreach (var p in CellPositions())
                    Worksheet.SetValue(p[0], p[1], array == null ? value
                        : array[array.GetLowerBound(0) + p[0] - Row, array.GetLowerBound(1) + p[1] - Column]);
                Application.RaiseChange(this);
            }
        }

        public object Value
        {
            // Value is the same as Value2 here, whereas Excel's Value gives date cells as DateTime
            // and currency cells as Decimal.
            get { return Value2; }
            set { Value2 = value; }
        }

        public object Select()
        {
            // Only makes this sheet its workbook's active sheet, with no SheetActivate and no
            // change of selection; Excel fails to select a range on a sheet that is not active.
            Worksheet.Parent.ActiveSheet = Worksheet;
            return true;
        }

        /// <summary>The visible cells of this range; throws as Excel does when there are none.</summary>
        public Range SpecialCells(XlCellType Type, object Value = null)
        {
            // Only xlCellTypeVisible is handled, and other types throw NotSupportedException;
            // Excel also supports constants, blanks and the last cell.
            if (Type != XlCellType.xlCellTypeVisible)
                throw new NotSupportedException("SpecialCells " + Type);
            var visible = new List<int[]>();
            foreach (var a in areas)
            {
                int start = -1;
                for (int r = a[0]; r <= a[2] + 1; r++)
                {
                    bool shown = r <= a[2] && !Worksheet.IsRowHidden(r);
                    if (shown && start < 0)
                        start = r;
                    if (!shown && start >= 0)
                    {
                        visible.Add(new[] { start, a[1], r - 1, a[3] });
                        start = -1;
                    }
                }
            }
            if (visible.Count == 0)
                throw new COMException("No cells were found.");
            return new Range(Worksheet, visible, Counting.Cells);
        }

        /// <summary>
        /// Searches the range by rows, starting after After (default: the top-left cell) and wrapping
        /// around; a one-cell range searches the whole sheet, as Excel does. Null when nothing matches.
        /// </summary>
        public Range Find(object What, object After = null, object LookIn = null, object LookAt = null, object SearchOrder = null,
            XlSearchDirection SearchDirection = XlSearchDirection.xlNext, object MatchCase = null, object MatchByte = null, object SearchFormat = null)
        {
            // LookIn, SearchOrder, SearchDirection, MatchCase and MatchByte are ignored, so every
            // search runs forward by rows and ignores case. An omitted LookAt means a part match
            // on each call, whereas Excel honours these options and keeps LookAt from the previous
            // search.
            var scope = Count == 1 ? Worksheet.UsedRange : this;
            var settings = new FindSettings
            {
                Range = scope,
                What = Convert.ToString(What),
                Whole = LookAt is XlLookAt && (XlLookAt)LookAt == XlLookAt.xlWhole
            };
            lastFind[Worksheet] = settings;
            return Search(settings, After as Range);
        }

        /// <summary>Continues the last Find of this sheet after the given cell, wrapping to the first hit.</summary>
        public Range FindNext(object After = null)
        {
            FindSettings settings;
            if (!lastFind.TryGetValue(Worksheet, out settings))
                return null;
            return Search(settings, After as Range);
        }

        private static Range Search(FindSettings settings, Range after)
        {
            var positions = settings.Range.CellPositions().ToList();
            int start = 0;
            if (after != null)
                start = positions.FindIndex(p => p[0] == after.Row && p[1] == after.Column);
            for (int i = 1; i <= positions.Count; i++)
            {
                var p = positions[(Math.Max(start, 0) + i) % positions.Count];
                var text = Convert.ToString(settings.Range.Worksheet.GetValue(p[0], p[1]));
                bool hit = settings.Whole
                    ? string.Equals(text, settings.What, StringComparison.OrdinalIgnoreCase)
                    : text.IndexOf(settings.What, StringComparison.OrdinalIgnoreCase) >= 0 && text.Length > 0;
                if (hit)
                    return new Range(settings.Range.Worksheet, p[0], p[1], p[0], p[1]);
            }
            return null;
        }

        public string get_Address(object RowAbsolute = null, object ColumnAbsolute = null, XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1,
            object External = null, object RelativeTo = null)
        {
            // All arguments are ignored here, so the result is always absolute A1 style, such as
            // $A$1:$C$4, which is Excel's default output.
            return string.Join(",", areas.Select(a =>
            {
                string first = "$" + ColumnName(a[1]) + "$" + a[0];
                return a[0] == a[2] && a[1] == a[3] ? first : first + ":$" + ColumnName(a[3]) + "$" + a[2];
            }));
        }

        private static string ColumnName(int column)
        {
            string name = string.Empty;
            for (; column > 0; column = (column - 1) / 26)
                name = (char)('A' + (column - 1) % 26) + name;
            return name;
        }

        /// <summary>
        /// Filters the rows below this range's first (header) row on the Field-th column: no criteria shows
        /// all, "=" keeps blank cells, xlFilterValues keeps the values in the string[] criteria, another
        /// text keeps the cells equal to it. Rows failing any field's filter are hidden.
        /// </summary>
        public object AutoFilter(object Field = null, object Criteria1 = null, XlAutoFilterOperator Operator = XlAutoFilterOperator.xlAnd,
            object Criteria2 = null, object VisibleDropDown = null)
        {
            // With no arguments this stub clears the filter of field 1 and keeps the filter range,
            // whereas Excel toggles the AutoFilter. Criteria2 and every operator except
            // xlFilterValues are ignored, and text criteria match literally, with no wildcards or
            // comparisons such as ">5".
            int field = Field == null || Field is System.Reflection.Missing ? 1 : Convert.ToInt32(Field);
            Func<object, bool> criteria = null;
            if (Operator == XlAutoFilterOperator.xlFilterValues && Criteria1 is Array)
            {
                var values = new HashSet<string>(((Array)Criteria1).Cast<object>().Select(Convert.ToString), StringComparer.OrdinalIgnoreCase);
                criteria = v => values.Contains(Convert.ToString(v));
            }
            else if (Criteria1 is string)
            {
                var text = (string)Criteria1;
                text = text.StartsWith("=") ? text.Substring(1) : text;
                criteria = v => string.Equals(Convert.ToString(v), text, StringComparison.OrdinalIgnoreCase);
            }
            Worksheet.AutoFilter(this, field, criteria);
            return true;
        }

        internal bool SameArea(Range other)
        {
            return areas.Count == 1 && other.areas.Count == 1 && areas[0].SequenceEqual(other.areas[0]);
        }
    }

    public class CustomProperty
    {
        private readonly CustomProperties owner;

        internal CustomProperty(CustomProperties owner, string name, object value)
        {
            this.owner = owner;
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public object Value { get; set; }

        public void Delete()
        {
            owner.Remove(this);
        }
    }

    public class CustomProperties : IEnumerable
    {
        private readonly List<CustomProperty> items = new List<CustomProperty>();

        public int Count { get { return items.Count; } }

        /// <summary>1-based index or name.</summary>
        public CustomProperty this[object Index]
        {
            get { return Index is string ? items.First(p => p.Name == (string)Index) : items[Convert.ToInt32(Index) - 1]; }
        }

        public CustomProperty Add(string Name, object Value)
        {
            var property = new CustomProperty(this, Name, Value);
            items.Add(property);
            return property;
        }

        internal void Remove(CustomProperty property)
        {
            items.Remove(property);
        }

        public IEnumerator GetEnumerator()
        {
            return items.ToList().GetEnumerator();
        }
    }

    /// <summary>
    /// Excel hands out COM objects, and the add-in releases them with Marshal.ReleaseComObject. This
    /// stand-in's objects are managed, so the runtime's check is patched to accept them as released.
    /// </summary>
    internal static class ComObjects
    {
        private static bool registered;

        internal static void Register()
        {
            if (registered)
                return;
            registered = true;
            new Harmony("stubs.excel.comobjects").Patch(typeof(Marshal).GetMethod("ReleaseComObject"),
                prefix: new HarmonyMethod(typeof(ComObjects).GetMethod("ReleasePrefix", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)));
        }

        private static bool ReleasePrefix(object o, ref int __result)
        {
            // Marshal.ReleaseComObject throws ArgumentException for managed objects. For these
            // four types the prefix returns 0 instead, and any other argument goes on to the real
            // method.
            if (o is Range || o is Worksheet || o is Workbook || o is Application)
            {
                __result = 0;
                return false;
            }
            return true;
        }
    }
}
