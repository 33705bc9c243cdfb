/*
 * Shows a four-sample Venn diagram of gene sets and lets the user filter the current report by the
 * genes in any of its fifteen regions (four single, six pair, four triple and one four-way). The
 * constructor picks fill brushes for a named theme and hooks right-click handlers to the
 * background and to each region shape. SetModel then copies the sample names and the per-region
 * up, down and contra counts from the model into bound string properties. A right-click remembers
 * which shape was clicked, and the context-menu handlers turn that shape's name into a region key,
 * ask the model for that region's genes and pass them to the report filter. SetModel must run
 * before any menu action, because every filter path reads the stored model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace ExcelAddIn1.Controls
{
    /// <summary>
    /// VennGraph_4.xaml 的交互逻辑
    /// </summary>
    public partial class VennGraph_4 : UserControl, IVennGraphController, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Assigned only in SetModel; FilterAllRegionGenes and the menu click handlers dereference
        /// it without a null check, so they depend on SetModel having been called first.
        /// </summary>
        private IVennDiagramModel model;

        /// <summary>
        /// Fill brushes for the four single-sample regions, one per letter; the constructor sets
        /// them from the theme and the XAML reads them through the DataContext.
        /// </summary>
        public SolidColorBrush RegionAColor { get; set; }
        public SolidColorBrush RegionBColor { get; set; }
        public SolidColorBrush RegionCColor { get; set; }
        public SolidColorBrush RegionDColor { get; set; }

        /// <summary>
        /// Pair-overlap brushes follow the same letter naming as the region shapes and the model
        /// keys, with letters always in A-B-C-D order (AB, never BA).
        /// </summary>
        public SolidColorBrush RegionABColor { get; set; }
        public SolidColorBrush RegionACColor { get; set; }
        public SolidColorBrush RegionADColor { get; set; }
        public SolidColorBrush RegionBCColor { get; set; }
        public SolidColorBrush RegionBDColor { get; set; }
        public SolidColorBrush RegionCDColor { get; set; }

        public SolidColorBrush RegionABCColor { get; set; }
        public SolidColorBrush RegionABDColor { get; set; }
        public SolidColorBrush RegionACDColor { get; set; }
        public SolidColorBrush RegionBCDColor { get; set; }

        public SolidColorBrush RegionABCDColor { get; set; }

        /// <summary>
        /// theme selects one of four fixed palettes; any other string matches no case and leaves
        /// every region brush null. Handlers are attached here once, so building a second control
        /// does not share or duplicate them.
        /// </summary>
        public VennGraph_4(string theme)
        {
            this.InitializeComponent();

            // Bindings in the XAML resolve against this control's own properties. The properties
            // are plain auto-properties; SetModel raises PropertyChanged for all of them.
            this.DataContext = this;

            // The background gets its own handler so that a click outside every region clears the
            // remembered region instead of keeping the last one.
            mBackground.MouseRightButtonUp += new MouseButtonEventHandler(OnOpenMenu);
            // Single-sample ellipses open cmMenuA (all, up and down genes) and every overlap path
            // opens cmMenuB, which adds the contra genes.
            RegionA.MouseRightButtonUp += new MouseButtonEventHandler(OnOpenMenuA);
            RegionB.MouseRightButtonUp += new MouseButtonEventHandler(OnOpenMenuA);
            RegionC.MouseRightButtonUp += new MouseButtonEventHandler(OnOpenMenuA);
            RegionD.MouseRightButtonUp += new MouseButtonEventHandler(OnOpenMenuA);
            RegionAB.MouseRightButtonUp += new MouseButtonEventHandler(OnOpenMenuB);
            RegionAC.MouseRightButtonUp += new MouseButtonEventHandler(OnOpenMenuB);
            RegionAD.MouseRightButtonUp += new MouseButtonEventHandler(OnOpenMenuB);
            RegionBC.MouseRightButtonUp += new MouseButtonEventHandler(OnOpenMenuB);
            RegionBD.MouseRightButtonUp += new MouseButtonEventHandler(OnOpenMenuB);
            RegionCD.MouseRightButtonUp += new MouseButtonEventHandler(OnOpenMenuB);
            RegionABC.MouseRightButtonUp += new MouseButtonEventHandler(OnOpenMenuB);
            RegionABD.MouseRightButtonUp += new MouseButtonEventHandler(OnOpenMenuB);
            RegionACD.MouseRightButtonUp += new MouseButtonEventHandler(OnOpenMenuB);
            RegionBCD.MouseRightButtonUp += new MouseButtonEventHandler(OnOpenMenuB);
            RegionABCD.MouseRightButtonUp += new MouseButtonEventHandler(OnOpenMenuB);
            // Brushes are assigned after DataContext is set, so bindings that already read the
            // null values only pick these up when SetModel raises its refresh.
            switch (theme)
            {
                case "Common":
                    RegionAColor = BrushFromHex("#FFFED264");
                    RegionBColor = BrushFromHex("#FFB9D983");
                    RegionCColor = BrushFromHex("#FFFDB999");
                    RegionDColor = BrushFromHex("#FFAFD3ED");

                    RegionABColor = BrushFromHex("#FFDEC94F");
                    RegionACColor = BrushFromHex("#FFF99335");
                    RegionADColor = BrushFromHex("#FFB6C7A6");
                    RegionBCColor = BrushFromHex("#FFDFB578");
                    RegionBDColor = BrushFromHex("#FF79B072");
                    RegionCDColor = BrushFromHex("#FFB9BCC5");

                    RegionABCColor = BrushFromHex("#FFF3C586");
                    RegionABDColor = BrushFromHex("#FFC3D4B2");
                    RegionACDColor = BrushFromHex("#FFCDCCBD");
                    RegionBCDColor = BrushFromHex("#FFC5CDC5");

                    RegionABCDColor = BrushFromHex("#FFDEDCD0");
                    break;
                case "Light":
                    RegionAColor = BrushFromHex("#FFFFCCFF");
                    RegionBColor = BrushFromHex("#FFCCFFFF");
                    RegionCColor = BrushFromHex("#FF99FFCC");
                    RegionDColor = BrushFromHex("#FFCCFF99");

                    RegionABColor = BrushFromHex("#FFE6E6FF");
                    RegionACColor = BrushFromHex("#FFCCE6E6");
                    RegionADColor = BrushFromHex("#FFE6E6CC");
                    RegionBCColor = BrushFromHex("#FFB3FFE6");
                    RegionBDColor = BrushFromHex("#FFCCFFCC");
                    RegionCDColor = BrushFromHex("#FFB3FFB3");

                    RegionABCColor = BrushFromHex("#FFC0F3E6");
                    RegionABDColor = BrushFromHex("#FFD9F3CC");
                    RegionACDColor = BrushFromHex("#FFCCF3C0");
                    RegionBCDColor = BrushFromHex("#FFC0FFC0");

                    RegionABCDColor = BrushFromHex("#FFCDF3D9");
                    break;
                case "Dark":
                    RegionAColor = BrushFromHex("#FF009933");
                    RegionBColor = BrushFromHex("#FFFFCC33");
                    RegionCColor = BrushFromHex("#FF6699FF");
                    RegionDColor = BrushFromHex("#FFCC3333");

                    RegionABColor = BrushFromHex("#FF80B333");
                    RegionACColor = BrushFromHex("#FF339999");
                    RegionADColor = BrushFromHex("#FF666633");
                    RegionBCColor = BrushFromHex("#FFB3B399");
                    RegionBDColor = BrushFromHex("#FFE68033");
                    RegionCDColor = BrushFromHex("#FF996699");

                    RegionABCColor = BrushFromHex("#FF73A699");
                    RegionABDColor = BrushFromHex("#FFA67333");
                    RegionACDColor = BrushFromHex("#FF806666");
                    RegionBCDColor = BrushFromHex("#FFC07366");

                    RegionABCDColor = BrushFromHex("#FF8D8D66");
                    break;
                // Blank gives the four single-sample shapes a black outline and makes every region
                // fill fully transparent (alpha byte 00 in the #AARRGGBB form), leaving only
                // outlines visible.
                case "Blank":
                    RegionA.Stroke = Brushes.Black;
                    RegionB.Stroke = Brushes.Black;
                    RegionC.Stroke = Brushes.Black;
                    RegionD.Stroke = Brushes.Black;

                    RegionAColor = BrushFromHex("#00FF0000");
                    RegionBColor = BrushFromHex("#00FF0000");
                    RegionCColor = BrushFromHex("#00FF0000");
                    RegionDColor = BrushFromHex("#00FF0000");

                    RegionABColor = BrushFromHex("#00FF0000");
                    RegionACColor = BrushFromHex("#00FF0000");
                    RegionADColor = BrushFromHex("#00FF0000");
                    RegionBCColor = BrushFromHex("#00FF0000");
                    RegionBDColor = BrushFromHex("#00FF0000");
                    RegionCDColor = BrushFromHex("#00FF0000");

                    RegionABCColor = BrushFromHex("#00FF0000");
                    RegionABDColor = BrushFromHex("#00FF0000");
                    RegionACDColor = BrushFromHex("#00FF0000");
                    RegionBCDColor = BrushFromHex("#00FF0000");

                    RegionABCDColor = BrushFromHex("#00FF0000");
                    break;
            }
        }

        /// <summary>
        /// BrushConverter parses a WPF colour string such as #AARRGGBB; the result is cast to
        /// SolidColorBrush, so only plain colour strings are expected here. Text the converter
        /// cannot parse makes it throw.
        /// </summary>
        public SolidColorBrush BrushFromHex(String hexColorString)
        {
            return (SolidColorBrush)new BrushConverter().ConvertFrom(hexColorString);
        }

        /// <summary>
        /// Raised only once, at the end of SetModel; the auto-properties below do not raise it when
        /// set one by one.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Expects model.SampleNames to hold at least four entries, read by index 0 to 3 as samples
        /// A to D; fewer entries make the indexing throw. Calling it again with another model
        /// overwrites every label and count and refreshes the bindings again.
        /// </summary>
        public void SetModel(IVennDiagramModel model)
        {
            this.model = model;

            // Titles prefix each name with its letter, so a first sample named Ctrl would show as
            // A - Ctrl, while SampleAName keeps the bare name.
            TSampleA = "A - " + model.SampleNames[0];
            TSampleB = "B - " + model.SampleNames[1];
            TSampleC = "C - " + model.SampleNames[2];
            TSampleD = "D - " + model.SampleNames[3];

            TSampleAVisibility = Visibility.Visible;
            TSampleBVisibility = Visibility.Visible;
            TSampleCVisibility = Visibility.Visible;
            TSampleDVisibility = Visibility.Visible;

            SampleAName = model.SampleNames[0];
            SampleBName = model.SampleNames[1];
            SampleCName = model.SampleNames[2];
            SampleDName = model.SampleNames[3];

            // Each count is fetched from the model by region key and stored as text for display;
            // single-sample regions have no contra count.
            A_UpCount = model.GetUpCount("A").ToString();
            A_DnCount = model.GetDnCount("A").ToString();

            B_UpCount = model.GetUpCount("B").ToString();
            B_DnCount = model.GetDnCount("B").ToString();

            C_UpCount = model.GetUpCount("C").ToString();
            C_DnCount = model.GetDnCount("C").ToString();

            D_UpCount = model.GetUpCount("D").ToString();
            D_DnCount = model.GetDnCount("D").ToString();

            // From the pairs onward every region also gets a contra count, matching the extra item
            // that OnOpenMenuB's menu offers for overlaps.
            AB_UpCount = model.GetUpCount("AB").ToString();
            AB_DnCount = model.GetDnCount("AB").ToString();
            AB_ContraCount = model.GetContraCount("AB").ToString();

            AC_UpCount = model.GetUpCount("AC").ToString();
            AC_DnCount = model.GetDnCount("AC").ToString();
            AC_ContraCount = model.GetContraCount("AC").ToString();

            AD_UpCount = model.GetUpCount("AD").ToString();
            AD_DnCount = model.GetDnCount("AD").ToString();
            AD_ContraCount = model.GetContraCount("AD").ToString();

            BC_UpCount = model.GetUpCount("BC").ToString();
            BC_DnCount = model.GetDnCount("BC").ToString();
            BC_ContraCount = model.GetContraCount("BC").ToString();

            BD_UpCount = model.GetUpCount("BD").ToString();
            BD_DnCount = model.GetDnCount("BD").ToString();
            BD_ContraCount = model.GetContraCount("BD").ToString();

            CD_UpCount = model.GetUpCount("CD").ToString();
            CD_DnCount = model.GetDnCount("CD").ToString();
            CD_ContraCount = model.GetContraCount("CD").ToString();

            ABC_UpCount = model.GetUpCount("ABC").ToString();
            ABC_DnCount = model.GetDnCount("ABC").ToString();
            ABC_ContraCount = model.GetContraCount("ABC").ToString();

            ABD_UpCount = model.GetUpCount("ABD").ToString();
            ABD_DnCount = model.GetDnCount("ABD").ToString();
            ABD_ContraCount = model.GetContraCount("ABD").ToString();

            ACD_UpCount = model.GetUpCount("ACD").ToString();
            ACD_DnCount = model.GetDnCount("ACD").ToString();
            ACD_ContraCount = model.GetContraCount("ACD").ToString();

            BCD_UpCount = model.GetUpCount("BCD").ToString();
            BCD_DnCount = model.GetDnCount("BCD").ToString();
            BCD_ContraCount = model.GetContraCount("BCD").ToString();

            ABCD_UpCount = model.GetUpCount("ABCD").ToString();
            ABCD_DnCount = model.GetDnCount("ABCD").ToString();
            ABCD_ContraCount = model.GetContraCount("ABCD").ToString();

            // The bound properties, brushes included, were read when DataContext was set; an
            // empty name tells every binding to read them again.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(string.Empty));
        }

        /// <summary>
        /// Uses the same empty key as the background branch of OnAll_Click, but unlike the region
        /// branches it does not clear the GO or sample selections first.
        /// </summary>
        public void FilterAllRegionGenes()
        {
            List<string> geneKeys = model.GetAllGenes("");
            Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(geneKeys.ToArray(), true);
        }

        /// <summary>
        /// Title text for the four sample labels, filled by SetModel as letter plus sample name.
        /// </summary>
        public string TSampleA { get; set; }
        public string TSampleB { get; set; }
        public string TSampleC { get; set; }
        public string TSampleD { get; set; }

        public Visibility TSampleAVisibility { get; set; }
        public Visibility TSampleBVisibility { get; set; }
        public Visibility TSampleCVisibility { get; set; }
        public Visibility TSampleDVisibility { get; set; }

        public string SampleAName { get; set; }
        public string SampleBName { get; set; }
        public string SampleCName { get; set; }
        public string SampleDName { get; set; }

        /// <summary>
        /// Count properties are named region key, underscore, kind; each holds the ToString form of
        /// the model's integer count for that region.
        /// </summary>
        public string A_UpCount { get; set; }
        public string A_DnCount { get; set; }

        public string B_UpCount { get; set; }
        public string B_DnCount { get; set; }

        public string C_UpCount { get; set; }
        public string C_DnCount { get; set; }

        public string D_UpCount { get; set; }
        public string D_DnCount { get; set; }

        public string AB_UpCount { get; set; }
        public string AB_DnCount { get; set; }
        public string AB_ContraCount { get; set; }

        public string AC_UpCount { get; set; }
        public string AC_DnCount { get; set; }
        public string AC_ContraCount { get; set; }

        public string AD_UpCount { get; set; }
        public string AD_DnCount { get; set; }
        public string AD_ContraCount { get; set; }

        public string BC_UpCount { get; set; }
        public string BC_DnCount { get; set; }
        public string BC_ContraCount { get; set; }

        public string BD_UpCount { get; set; }
        public string BD_DnCount { get; set; }
        public string BD_ContraCount { get; set; }

        public string CD_UpCount { get; set; }
        public string CD_DnCount { get; set; }
        public string CD_ContraCount { get; set; }

        public string ABC_UpCount { get; set; }
        public string ABC_DnCount { get; set; }
        public string ABC_ContraCount { get; set; }

        public string ABD_UpCount { get; set; }
        public string ABD_DnCount { get; set; }
        public string ABD_ContraCount { get; set; }

        public string ACD_UpCount { get; set; }
        public string ACD_DnCount { get; set; }
        public string ACD_ContraCount { get; set; }

        public string BCD_UpCount { get; set; }
        public string BCD_DnCount { get; set; }
        public string BCD_ContraCount { get; set; }

        public string ABCD_UpCount { get; set; }
        public string ABCD_DnCount { get; set; }
        public string ABCD_ContraCount { get; set; }

        /// <summary>
        /// Opened for the plain background, where only an unfiltered choice makes sense; the
        /// ContextMenu comes from this control's resources by key.
        /// </summary>
        private void OnOpenMenu(object sender, MouseButtonEventArgs e)
        {
            ContextMenu contextMenu = this.FindResource("cmMenu") as ContextMenu;
            contextMenu.PlacementTarget = (sender as Button);
            contextMenu.IsOpen = true;
            // Clearing the selection here makes OnUp_Click, OnDn_Click and OnContra_Click do
            // nothing and sends OnAll_Click down its whole-model branch.
            selectRegion = null;
        }

        /// <summary>
        /// Handles the four single-sample shapes; the menu is opened first and the clicked shape is
        /// stored afterwards, which is still before any menu item can be clicked.
        /// </summary>
        private void OnOpenMenuA(object sender, MouseButtonEventArgs e)
        {
            ContextMenu contextMenu = this.FindResource("cmMenuA") as ContextMenu;
            contextMenu.PlacementTarget = (sender as Button);
            contextMenu.IsOpen = true;
            // The stored shape's Name later becomes the model key, so each region shape must be
            // named as the prefix plus its letters.
            selectRegion = sender as Shape;
        }

        /// <summary>
        /// Same as OnOpenMenuA but for every overlap shape, using the menu that includes the contra
        /// item.
        /// </summary>
        private void OnOpenMenuB(object sender, MouseButtonEventArgs e)
        {
            ContextMenu contextMenu = this.FindResource("cmMenuB") as ContextMenu;
            contextMenu.PlacementTarget = (sender as Button);
            contextMenu.IsOpen = true;
            selectRegion = sender as Shape;
        }

        /// <summary>
        /// The region most recently right-clicked, or null after a background click and before any
        /// click; it persists until the next right-click.
        /// </summary>
        private Shape selectRegion = null;


        /// <summary>
        /// Clears the GO-term selection and the analysis tool's sample selection before filtering,
        /// then shows only the up genes of the stored region.
        /// </summary>
        private void OnUp_Click(object sender, RoutedEventArgs e)
        {
            if (selectRegion == null) return;
            Globals.ExDEGAAddIn.GetGOTool("").SelectGOClear();
            Globals.ExDEGAAddIn.GetAnalysisTool("").UnSelectSample();
            // Drops the first six characters of the shape name, the length of the prefix; for
            // example RegionABD has 9 characters and leaves ABD as the key passed to the model.
            string key = selectRegion.Name.Remove(0, "region".Length);
            List<string> keys = model.GetUpGenes(key);
            Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(keys.ToArray(), true);
        }

        /// <summary>
        /// Same sequence as OnUp_Click with the model's contra genes; only reachable from the
        /// overlap menu, as single regions have no contra list.
        /// </summary>
        private void OnContra_Click(object sender, RoutedEventArgs e)
        {
            if (selectRegion == null) return;
            Globals.ExDEGAAddIn.GetGOTool("").SelectGOClear();
            Globals.ExDEGAAddIn.GetAnalysisTool("").UnSelectSample();
            string key = selectRegion.Name.Remove(0, "region".Length);
            List<string> keys = model.GetContraGenes(key);
            Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(keys.ToArray(), true);
        }

        /// <summary>
        /// Same sequence as OnUp_Click with the model's down genes for the stored region.
        /// </summary>
        private void OnDn_Click(object sender, RoutedEventArgs e)
        {
            if (selectRegion == null) return;
            Globals.ExDEGAAddIn.GetGOTool("").SelectGOClear();
            Globals.ExDEGAAddIn.GetAnalysisTool("").UnSelectSample();
            string key = selectRegion.Name.Remove(0, "region".Length);
            List<string> keys = model.GetDnGenes(key);
            Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(keys.ToArray(), true);
        }

        /// <summary>
        /// Serves both the background menu and the region menus, told apart by whether a region is
        /// stored.
        /// </summary>
        private void OnAll_Click(object sender, RoutedEventArgs e)
        {
            // With no region stored the whole model's gene list goes to the filter, and the GO and
            // sample selections are left as they are.
            if (selectRegion == null)
            {
                Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(model.GetAllGenes("").ToArray(), true);
            }
            else
            {
                Globals.ExDEGAAddIn.GetGOTool("").SelectGOClear();
                Globals.ExDEGAAddIn.GetAnalysisTool("").UnSelectSample();
                string key = selectRegion.Name.Remove(0, "region".Length);
                List<string> keys = model.GetAllGenes(key);
                Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(keys.ToArray(), true);
            }
        }


        /// <summary>
        /// Saves a PNG snapshot of the control as it is currently drawn; cancelling the dialog
        /// writes nothing.
        /// </summary>
        private void OnSaveGraphWithImage(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Filter = "Image Files (*.png)|*.png";
            saveFileDialog.RestoreDirectory = true;
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {

                // OpenFile creates or overwrites the chosen file, so the stream is opened only
                // after the user confirms a name.
                System.IO.Stream fileStream = saveFileDialog.OpenFile();
                if (fileStream != null)
                {
                    // ActualWidth and ActualHeight are truncated to whole pixels, e.g. 412.7 by
                    // 300.2 becomes a 412 by 300 bitmap at 96 DPI, so one bitmap pixel equals one
                    // device-independent unit.
                    int width = (int)this.ActualWidth;
                    int height = (int)this.ActualHeight;
                    RenderTargetBitmap renderBitmap = new RenderTargetBitmap(width, height, 96d, 96d, PixelFormats.Pbgra32);
                    renderBitmap.Render(this);
                    // Freezing makes the rendered bitmap read-only before it is wrapped in a frame
                    // and encoded to the stream.
                    renderBitmap.Freeze();
                    PngBitmapEncoder pngImage = new PngBitmapEncoder();
                    pngImage.Frames.Add(BitmapFrame.Create(renderBitmap));
                    pngImage.Save(fileStream);
                    fileStream.Close();
                }
            }

        }

    }
}
