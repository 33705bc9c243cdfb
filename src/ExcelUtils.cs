using System;
using System.Data;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddIn1
{
    /// <summary>
    /// Reads and writes a worksheet's custom properties and finds sheets and cell values.
    /// </summary>
    public static class ExcelUtils
    {
        /// <summary>
        /// The value of the sheet's custom property with this name, or null when there is none.
        /// </summary>
        public static dynamic GetProperties(Excel.Worksheet sheet, string name)
        {
            foreach (Excel.CustomProperty cp in sheet.CustomProperties)
            {
                if (cp.Name == name)
                {
                    return cp.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the value of the property with this name, or adds the property.
        /// </summary>
        public static void SetProperties(Excel.Worksheet sheet, string name, string value)
        {
            foreach (Excel.CustomProperty cp in sheet.CustomProperties)
            {
                if (cp.Name == name)
                {
                    cp.Value = value;
                    return;
                }
            }
            sheet.CustomProperties.Add(name, value);
        }

        public static void DelProperties(Excel.Worksheet sheet, string name)
        {
            foreach (Excel.CustomProperty cp in sheet.CustomProperties)
            {
                if (cp.Name == name)
                {
                    cp.Delete();
                }
            }
        }

        /// <summary>
        /// The sheet of the workbook whose "SheetID" property is id, or null.
        /// </summary>
        public static Excel.Worksheet GetWorkSheetByID(Excel.Workbook workbook, string id)
        {
            foreach (Excel.Worksheet sheet in workbook.Worksheets)
            {
                if (GetProperties(sheet, "SheetID") as string == id)
                {
                    return sheet;
                }
            }
            return null;
        }

        /// <summary>
        /// The sheet of the active workbook with this name, or null.
        /// </summary>
        public static Excel.Worksheet GetWorkSheetByName(string name)
        {
            foreach (Excel.Worksheet sheet in Globals.ExDEGAAddIn.Application.ActiveWorkbook.Worksheets)
            {
                if (sheet.Name == name)
                {
                    return sheet;
                }
            }
            return null;
        }

        /// <summary>
        /// The sheet's used range as a table: the first row gives the column names and every
        /// following row is a data row of strings.
        /// </summary>
        public static DataTable GetExcelData(Excel.Worksheet sheet)
        {
            DataTable table = new DataTable(sheet.Name);
            object[,] values = sheet.UsedRange.Value2 as object[,];
            if (values == null)
            {
                return table;
            }
            int firstRow = values.GetLowerBound(0), firstCol = values.GetLowerBound(1);
            for (int col = firstCol; col <= values.GetUpperBound(1); col++)
            {
                string name = Convert.ToString(values[firstRow, col]);
                if (string.IsNullOrEmpty(name) || table.Columns.Contains(name))
                {
                    name = "Column" + (col - firstCol + 1);
                }
                table.Columns.Add(name, typeof(string));
            }
            for (int row = firstRow + 1; row <= values.GetUpperBound(0); row++)
            {
                DataRow dataRow = table.NewRow();
                for (int col = firstCol; col <= values.GetUpperBound(1); col++)
                {
                    dataRow[col - firstCol] = Convert.ToString(values[row, col]);
                }
                table.Rows.Add(dataRow);
            }
            return table;
        }

        /// <summary>
        /// The cell values of a Value2 array in row order. With nullToEmpty an empty cell gives ""
        /// so that positions stay in step with the rows; otherwise it gives null. No array gives
        /// an empty result.
        /// </summary>
        public static string[] ConvertToStringArray(Array values, bool nullToEmpty)
        {
            if (values == null)
            {
                return new string[0];
            }
            string[] result = new string[values.Length];
            int i = 0;
            foreach (object value in values)
            {
                result[i++] = value == null ? (nullToEmpty ? string.Empty : null) : value.ToString();
            }
            return result;
        }
    }

    /// <summary>
    /// Builds a table from columns of values, as the report keeps them in its properties.
    /// </summary>
    public static class DictionaryToDataTable
    {
        /// <summary>
        /// One column per key, in key order, and one row per index. A column whose values are all
        /// numbers (or empty) is typed double, any other column string, unless allString types
        /// every column string. Missing and null values are DBNull.
        /// </summary>
        public static DataTable ConvertTo(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<object>> data, string tableName, bool allString)
        {
            DataTable table = new DataTable(tableName);
            int rowCount = 0;
            foreach (var column in data)
            {
                bool numeric = !allString;
                foreach (object value in column.Value ?? new System.Collections.Generic.List<object>())
                {
                    if (value != null && !(value is double || value is long || value is int || value is float || value is decimal))
                    {
                        numeric = false;
                        break;
                    }
                }
                table.Columns.Add(column.Key, numeric ? typeof(double) : typeof(string));
                rowCount = Math.Max(rowCount, column.Value == null ? 0 : column.Value.Count);
            }
            for (int row = 0; row < rowCount; row++)
            {
                DataRow dataRow = table.NewRow();
                foreach (var column in data)
                {
                    object value = column.Value != null && row < column.Value.Count ? column.Value[row] : null;
                    if (value == null)
                    {
                        dataRow[column.Key] = DBNull.Value;
                    }
                    else if (table.Columns[column.Key].DataType == typeof(double))
                    {
                        dataRow[column.Key] = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        dataRow[column.Key] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                table.Rows.Add(dataRow);
            }
            return table;
        }
    }
}
