/*
 * Declares an internal class with no members, so it carries no state or behaviour.
 */
using ExcelAddIn1.Code.ExGenes;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel;
using System.Windows;
using ToolsExcel = Microsoft.Office.Tools.Excel;
using ToolsOffice = Microsoft.Office.Tools;

namespace ExcelAddIn1.Code.Reports.Version3
{
    class Origin
    {
    }
}
