/*
 * A WPF panel for choosing up to four comparison or group names from the current report, plus a
 * ratio threshold and a theme, and turning them into a Venn diagram model. The constructor only
 * builds the XAML; OnLoaded must be called afterward to fill the lists and combo boxes. Sample and
 * group check items feed one shared selection list. The View button picks a model class by report
 * version, converts the fold-change and threshold values, and hands the model to the OnView
 * callback set by the owner; OnAll forwards to a second owner-set callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Data;
using Microsoft.Office.Interop.Excel;
using System.Windows;
using System.ComponentModel;
using ExcelAddIn1.Models;

namespace ExcelAddIn1.Controls
{
    /// <summary>
    /// VennDiagramTool2.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class VennDiagramTool2 : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Read through Globals on each use, so the lists built in OnLoaded and the model built in
        /// OnView_Click can see different reports if the current one changes in between.
        /// </summary>
        BaseReport_meta report { get { return Globals.ExDEGAAddIn.CurrentReport; } }

        public string Option1 { get; set; }
        public string Option2 { get; set; }
        public string Option3 { get; set; }

        /// <summary>
        /// Stays null when no Group sheet exists, which OnLoaded checks before adding group items.
        /// </summary>
        private List<string> groups;

        bool ifSelectedGroup = false;
        private List<string> selectSampleList = new List<string>();

        /// <summary>
        /// Offered as text in the ratio combo box; OnView_Click parses the selected value and
        /// divides it by 100, so "0.5" becomes 0.005.
        /// </summary>
        private string[] rAValues = new string[] { "0.1", "0.2", "0.5", "0.8", "1", "5"};

        /// <summary>
        /// Static, so the theme chosen in one instance is the value seen by every instance.
        /// </summary>
        public static string Theme = string.Empty;

        public VennDiagramTool2()
        {
            InitializeComponent();
        }

        public void OnLoaded()
        {
            this.DataContext = this;

            foreach (string item in report.Compares)
            {
                AddSampleFilter(item);
            }

            PopulateGroup();
            if (groups != null && groups.Count > 0)
            {
                foreach (string item in groups)
                {
                    AddGroupFilter(item);
                }
            }
            // The combo boxes are filled last; selecting their first items sets NormalizedRC to
            // "0.1" and Theme to "Common" through the Selected handlers.
            InitRCVController();
            InitThemeController();
        }

        private void PopulateGroup()
        {
            // Without the sheet, the user is told and groups keeps its previous value, null on
            // first load.
            var sheet = ExcelUtils.GetWorkSheetByName("Group");
            if (sheet == null)
            {
                MessageBox.Show("Group Info not Found!!!");
                return;
            }
            DataTable dataTable = ExcelUtils.GetExcelData(sheet);
            groups = new List<string>();
            // Column 0 is skipped, and names come from the first table row of the remaining
            // columns: a table with 4 columns yields 3 group names.
            for (int i = 1; i < dataTable.Columns.Count; i++)
            {
                groups.Add(dataTable.Rows[0][i].ToString());
            }
        }

        /// <summary>
        /// Sample items come from report.Compares, start unchecked, hide their delete control and
        /// send checks to OnSelectItem.
        /// </summary>
        private void AddSampleFilter(string name)
        {
            GoDBItem item = new GoDBItem();
            item.GoName = name;
            item.IsSelected = false;

            item.OnSelect += OnSelectItem;
            item.HideDelete = Visibility.Hidden;
            mGoDBStack.Children.Add(item);
        }
        /// <summary>
        /// Same as AddSampleFilter, except the item goes into the group panel and its checks reach
        /// OnSelectGroup.
        /// </summary>
        private void AddGroupFilter(string name)
        {
            GoDBItem item = new GoDBItem();
            item.GoName = name;
            item.IsSelected = false;

            item.OnSelect += OnSelectGroup;
            item.HideDelete = Visibility.Hidden;
            mGroupGoDBStack.Children.Add(item);
        }

        /// <summary>
        /// Samples and groups share selectSampleList, so the cap of four counts both kinds. The
        /// flag follows the kind of the item added last.
        /// </summary>
        private void OnSelectItem(GoDBItem item)
        {
            if (item.IsSelected)
            {
                if (selectSampleList.Count >= 4)
                {
                    // The handler is detached while the item is unchecked, so any OnSelect raised
                    // by that change does not reach this method and the list stays at four.
                    item.OnSelect -= OnSelectItem;
                    item.IsSelected = false;
                    item.OnSelect += OnSelectItem;

                    MessageBox.Show("Venn Diagram은 4개 이상의 샘플을 그릴 수 없습니다.", "lordalor");
                    return;
                }

                ifSelectedGroup = false;
                selectSampleList.Add(item.GoName);
            }
            else
            {
                // Unchecking removes the first entry with this name from the shared list.
                selectSampleList.Remove(item.GoName);
            }
        }

        private void OnSelectGroup(GoDBItem item)
        {
            if (item.IsSelected)
            {
                if (selectSampleList.Count >= 4)
                {
                    item.OnSelect -= OnSelectGroup;
                    item.IsSelected = false;
                    item.OnSelect += OnSelectGroup;

                    MessageBox.Show("Venn Diagram은 4개 이상의 샘플을 그릴 수 없습니다.", "lordalor");
                    return;
                }

                // Marks the selection as groups for the Make call in OnView_Click.
                ifSelectedGroup = true;
                selectSampleList.Add(item.GoName);
            }
            else
            {
                selectSampleList.Remove(item.GoName);
            }
        }


        void InitRCVController()
        {
            ComboBoxItem item = null;
            foreach (string value in rAValues)
            {
                item = new ComboBoxItem();
                item.Content = value;
                // Each item carries its own Selected handler, so the chosen value reaches
                // NormalizedRC without going through mFlagComboBox_SelectionChanged.
                item.Selected += OnRCV_Changed;
                mFlagComboBox.Items.Add(item);
            }

            mFlagComboBox.SelectedIndex = 0;
        }

        void OnRCV_Changed(object sender, RoutedEventArgs e)
        {
            var cbi = sender as ComboBoxItem;
            var option = cbi.Content as string;
            NormalizedRC = option;
        }
        void OnPCV_Changed(object sender, RoutedEventArgs e)
        {
            var cbi = sender as ComboBoxItem;
            var option = cbi.Content as string;
            pValue = option;
        }

        void InitThemeController()
        {
            ComboBoxItem item = null;
            List<string> themes = new List<string>();
            themes.Add("Common");
            themes.Add("Light");
            themes.Add("Dark");
            themes.Add("Blank");

            foreach (string name in themes)
            {
                item = new ComboBoxItem();
                item.Content = name;
                item.Selected += OnTheme_Changed;
                themeComboBox.Items.Add(item);
            }

            // Index 0 makes "Common" the starting theme.
            themeComboBox.SelectedIndex = 0;
        }

        void OnTheme_Changed(object sender, RoutedEventArgs e)
        {
            var cbi = sender as ComboBoxItem;
            var option = cbi.Content as string;
            Theme = option;
        }

        public float Foldchange { get; set; }
        public float UPFoldchange { get { return Foldchange; } }

        /// <summary>
        /// Extra analyses use the negated threshold and others the reciprocal: a Foldchange of 2
        /// gives -2 or 0.5. A Foldchange of 0 gives +Infinity on the reciprocal path.
        /// </summary>
        public float DNFoldchange { get { if(report.Info.AnalysisType == AnalysisType.Extra) { return -Foldchange; } return 1 / Foldchange; } }

        public string NormalizedRC { get; set; }
        public string pValue { get; set; }

        public Action<IVennDiagramModel> OnView;

        private void OnView_Click(object sender, RoutedEventArgs e)
        {
            BaseVennDiagramModel model = null;
            // Versions 3.0 and 4.0 share one model class.
            switch (report.Info.Version)
            {
                case "1.0":
                    model = new ExcelAddIn1.Models.Version1.VennDiagramModel();
                    break;
                case "2.0":
                    model = new ExcelAddIn1.Models.Version2.VennDiagramModel();
                    break;
                case "3.0":
                case "4.0":
                    model = new ExcelAddIn1.Models.Version3.VennDiagramModel();
                    break;
            }
            
            float fc;
            // A missing or unparsable ratio becomes float.MaxValue before the division by 100;
            // pValue is handled the same way and stays at float.MaxValue while nothing assigns it.
            if (!float.TryParse(NormalizedRC, out fc))
            {
                fc = float.MaxValue;
            }
            float p;
            if (!float.TryParse(pValue, out p))
            {
                p = float.MaxValue;
            }

            switch(report.Info.AnalysisType)
            {
                case AnalysisType.Extra:
                    model.Make(report, selectSampleList.ToArray(), ifSelectedGroup, UPFoldchange, DNFoldchange, fc / 100, p);
                    break;
                case AnalysisType.MetaGenome:
                    model.Make(report, selectSampleList.ToArray(), ifSelectedGroup, UPFoldchange, DNFoldchange, fc / 100, p);
                    break;
                default:
                    // Other analysis types receive log2 fold changes: a Foldchange of 2 gives 1 up
                    // and -1 down, since DNFoldchange is then 0.5.
                    model.Make(report, selectSampleList.ToArray(), ifSelectedGroup, (float)Math.Log(UPFoldchange,2), (float)Math.Log(DNFoldchange,2), fc / 100, p);
                    break;
            }

            
            

            try
            {
                // Exceptions from the owner's callback are shown in a message box instead of
                // propagating.
                OnView(model);
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message, "lordalor");
            }
        }

        public Action OnAll;
        private void OnAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses the same error handling as OnView_Click, for the owner's OnAll callback.
                OnAll();
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message, "lordalor");
            }
            
        }

        private void mFlagComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
