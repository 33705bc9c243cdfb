/*
 * Forwards a report-update request to the Report object: the click handler calls ReportUpdate,
 * which casts Report to IReportUpdater and calls UpdateReport. InitPage shows the button and hides
 * the progress bar, and NotifyPropertyChanged raises PropertyChanged for bound views.
 */
using ExcelAddIn1.Entity;
using ExcelAddIn1.Wpf;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ExcelAddIn1.Control
{
    /// <summary>
    /// ReportUpdatePage.xaml の相互作用ロジック
    /// </summary>
    public partial class ReportUpdatePage : UserControl,INotifyPropertyChanged
    {
        private void NotifyPropertyChanged(string propertyName)
        {
            // Raising is skipped when no handler is attached.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;    
        public BaseReport_meta Report { get; set; }
        public ReportUpdatePage()
        {
            this.InitializeComponent();        
        }
        #region 更新処理

        private void OnReportUpdate(object sender, RoutedEventArgs e)
        {
            //更新用通知 
            this.ReportUpdate();
        }
        public void InitPage()
        {
            mButton.Visibility = Visibility.Visible;
            mProgressBar.Visibility = Visibility.Hidden;

        }
        public void ReportUpdate()
        {
            // Report must be set and must implement IReportUpdater, because the as-cast gives null
            // otherwise.
            var updater = this.Report as IReportUpdater;
            updater.UpdateReport();
        }

        #endregion

    }
}
