/*
 * Makes a WPF dialog a child of Excel's main window and centres it on the primary screen, not on
 * the Excel window.
 */
using System;
using ToolsExcel = Microsoft.Office.Tools.Excel;
using System.Windows.Interop;
using System.Windows;

namespace ExcelAddIn1.Code
{
    public class WPFUtils
    {
        public static void CenterWpfWindowInExcel(Window wpfDialog)
        {
            var wih = new WindowInteropHelper(wpfDialog);
            wih.Owner = new IntPtr(Globals.ExDEGAAddIn.Application.Hwnd);
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            double screenHeight = SystemParameters.PrimaryScreenHeight;
            wpfDialog.WindowStartupLocation = WindowStartupLocation.Manual;
            // Needs Width and Height set explicitly: a 600-wide dialog on a 1920-wide screen gets
            // Left 660.
            wpfDialog.Left = (screenWidth - wpfDialog.Width) / 2;
            wpfDialog.Top = (screenHeight - wpfDialog.Height) / 2;
        }
    }
}
