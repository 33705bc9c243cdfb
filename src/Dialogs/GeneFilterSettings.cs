using System;
using System.Windows.Controls;

namespace ExcelAddIn1.Dialogs
{
    /// <summary>
    /// The report's gene groups in a list with an Add button. Changes are written back to the
    /// report when the settings close, if any were made.
    /// </summary>
    public class GeneFilterSettings : UserControl
    {
        private readonly ListBox groupList = new ListBox();

        public event Action AddClickEvent;

        public BaseReport_meta Report { get; set; }

        public bool IsSaveRequire { get; set; }

        public GeneFilterSettings()
        {
            Button add = new Button() { Content = "Add" };
            add.Click += (s, e) => AddClickEvent?.Invoke();
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(add, Dock.Bottom);
            panel.Children.Add(add);
            panel.Children.Add(groupList);
            Content = panel;
        }

        public void UpdateGeneGroupList()
        {
            groupList.ItemsSource = Report?.QuickGos;
        }

        public void Closed()
        {
            if (IsSaveRequire && Report != null)
            {
                Report.ApplyChangedReportData();
                IsSaveRequire = false;
            }
        }
    }
}
