/*
 * Code-behind for a settings page that can read the add-in's current report and declares click
 * handlers for two buttons.
 */
using System.Windows;
using System.Windows.Controls;
using ExcelAddIn1.Wpf;

namespace ExcelAddIn1.Control
{
    /// <summary>
    /// SettingsPage.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingsPage
    {
        /// <summary>
        /// Read from Globals.ExDEGAAddIn on every access, so it reflects whichever report is
        /// current at that moment.
        /// </summary>
        private BaseReport_meta report
        {
            get
            {
                return Globals.ExDEGAAddIn.CurrentReport;
            }
        }
        public SettingsPage()
        {
            InitializeComponent();
        }

        private void OnRInstall_Click(object sender, RoutedEventArgs e)
        {
        }

        private void OnRTest_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
