/*
 * Shows a three-set Venn diagram and links it to the gene report. Its brushes, sample labels and
 * per-region counts are properties of the control itself, reached through DataContext = this. The
 * constructor chooses brushes for the seven regions by theme name and routes right-clicks on
 * single-set shapes, overlap shapes and the background to three menu openers. Each opener stores
 * the hit shape, or null, in selectRegion. The Up, Dn, Contra and All handlers later turn that
 * shape's name into a region key such as "AC", ask the model for matching genes and filter the
 * current report with them. SetModel must be called before those handlers or FilterAllRegionGenes
 * run, and it is the only place the bound values change and bindings are refreshed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.IO;

namespace ExcelAddIn1.Controls
{
    /// <summary>
    /// VennGraph_3.xaml の相互作用ロジック
    /// </summary>
    public partial class VennGraph_3 : UserControl, IVennGraphController, System.ComponentModel.INotifyPropertyChanged
    {        
        /// <summary>
        /// Assigned only in SetModel. Every filter path dereferences it, so a filter request made
        /// before SetModel throws NullReferenceException.
        /// </summary>
        private IVennDiagramModel model;
        /// <summary>
        /// Holds the last right-clicked region shape, or null when the background was clicked. The
        /// menu click handlers decide between region filtering and whole-model filtering from this
        /// value.
        /// </summary>
        private Shape selectRegion = null;

        /// <summary>
        /// These are bound through DataContext = this. SetModel raises PropertyChanged, so values
        /// set after the bindings have first read them are shown once a model is set.
        /// </summary>
        public SolidColorBrush RegionAColor { get; set; }
        public SolidColorBrush RegionBColor { get; set; }
        public SolidColorBrush RegionCColor { get; set; }
        public SolidColorBrush RegionABColor { get; set; }
        public SolidColorBrush RegionACColor { get; set; }
        public SolidColorBrush RegionBCColor { get; set; }
        public SolidColorBrush RegionABCColor { get; set; }       

        /// <summary>
        /// The XAML bindings read the properties of this control because DataContext is set to it
        /// before any value is assigned. RegionA, RegionB and RegionC open one menu, and the four
        /// overlap shapes open another. A theme string not matched below leaves all seven brushes
        /// null.
        /// </summary>
        public VennGraph_3(string theme)
        {
            this.InitializeComponent();
            this.DataContext = this;

            this.mBackground.MouseRightButtonUp += OnOpenMenu;

            // The three single-set shapes share OnOpenMenuA. The shape itself is kept in
            // selectRegion, so one handler serves all three.
            this.RegionA.MouseRightButtonUp += OnOpenMenuA;
            this.RegionB.MouseRightButtonUp += OnOpenMenuA;
            this.RegionC.MouseRightButtonUp += OnOpenMenuA;

            // The pairwise overlaps and the triple overlap share OnOpenMenuB. Their region keys
            // come from their names, for example "RegionABC" gives "ABC".
            this.RegionAB.MouseRightButtonUp += OnOpenMenuB;
            this.RegionAC.MouseRightButtonUp += OnOpenMenuB;
            this.RegionBC.MouseRightButtonUp += OnOpenMenuB;
            this.RegionABC.MouseRightButtonUp += OnOpenMenuB;

            switch (theme)
            {
                case "Common":
                    this.RegionAColor = BrushFromHex("#FFFDD07B");
                    this.RegionBColor = BrushFromHex("#FF83CBF5");
                    this.RegionCColor = BrushFromHex("#FF84CE8D");
                    this.RegionABColor = BrushFromHex("#FFC6C188");
                    this.RegionACColor = BrushFromHex("#FF95C26A");
                    this.RegionBCColor = BrushFromHex("#FF65BE9B");
                    this.RegionABCColor = BrushFromHex("#FFDFEEDA");
                    break;

                case "Light":
                    this.RegionAColor = BrushFromHex("#FFFFCCFF");
                    this.RegionBColor = BrushFromHex("#FFCCFF99");
                    this.RegionCColor = BrushFromHex("#FF99FFCC");
                    this.RegionABColor = BrushFromHex("#FFE6E6CC");
                    this.RegionACColor = BrushFromHex("#FFCCE6E6");
                    this.RegionBCColor = BrushFromHex("#FFB3FFB3");
                    this.RegionABCColor = BrushFromHex("#FFD9E6D9");
                    break;

                case "Dark":
                    this.RegionAColor = BrushFromHex("#FFFFCC33");
                    this.RegionBColor = BrushFromHex("#FF66CC99");
                    this.RegionCColor = BrushFromHex("#FFFF66CC");
                    this.RegionABColor = BrushFromHex("#FFB3CC66");
                    this.RegionACColor = BrushFromHex("#FFFF9980");
                    this.RegionBCColor = BrushFromHex("#FFB399B3");
                    this.RegionABCColor = BrushFromHex("#FFD9B373");
                    break;

                // The region fills have alpha 00 and draw nothing, so the listed shapes get black
                // strokes to keep their outlines visible.
                case "Blank":
                    this.RegionA.Stroke = Brushes.Black;
                    this.RegionB.Stroke = Brushes.Black;
                    this.RegionC.Stroke = Brushes.Black;
                    this.RegionAB.Stroke = Brushes.Black;
                    this.RegionAC.Stroke = Brushes.Black;
                    this.RegionBC.Stroke = Brushes.Black;
                    this.RegionAColor = BrushFromHex("#00FF0000");
                    this.RegionBColor = BrushFromHex("#00FF0000");
                    this.RegionCColor = BrushFromHex("#00FF0000");
                    this.RegionABColor = BrushFromHex("#00FF0000");
                    this.RegionACColor = BrushFromHex("#00FF0000");
                    this.RegionBCColor = BrushFromHex("#00FF0000");
                    this.RegionABCColor = BrushFromHex("#00FF0000");
                    break;

            }
        }
        /// <summary>
        /// Parses a color string such as "#FFFDD07B" with BrushConverter. A string the converter
        /// cannot parse makes ConvertFrom throw.
        /// </summary>
        public SolidColorBrush BrushFromHex(string hexColorString)
        {
            return new BrushConverter().ConvertFrom(hexColorString) as SolidColorBrush;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// model.SampleNames must hold at least three names, or the index throws. Labels A to C are
        /// shown and D is collapsed. The single sets get up and down counts, while the overlaps AB,
        /// AC, BC and ABC also get a contra count, each read from the model with the same key the
        /// click handlers build.
        /// </summary>
        public void SetModel(IVennDiagramModel model)
        {
            this.model = model;
            this.TSampleA = "A - " + model.SampleNames[0];
            this.TSampleB = "B - " + model.SampleNames[1];
            this.TSampleC = "C - " + model.SampleNames[2];

            this.TSampleAVisibility = System.Windows.Visibility.Visible;
            this.TSampleBVisibility = System.Windows.Visibility.Visible;
            this.TSampleCVisibility = System.Windows.Visibility.Visible;
            this.TSampleDVisibility = System.Windows.Visibility.Collapsed;

            this.SampleAName = model.SampleNames[0];
            this.SampleBName = model.SampleNames[1];
            this.SampleCName = model.SampleNames[2];

            this.A_UpCount = model.GetUpCount("A").ToString();
            this.A_DnCount = model.GetDnCount("A").ToString();
            this.B_UpCount = model.GetUpCount("B").ToString();
            this.B_DnCount = model.GetDnCount("B").ToString();
            this.C_UpCount = model.GetUpCount("C").ToString();
            this.C_DnCount = model.GetDnCount("C").ToString();

            // The pairwise and triple overlap keys passed here, "AB", "AC", "BC" and "ABC", match
            // the suffixes of the overlap shape names.
            this.AB_UpCount = model.GetUpCount("AB").ToString();
            this.AB_DnCount = model.GetDnCount("AB").ToString();
            this.AB_ContraCount = model.GetContraCount("AB").ToString();

            this.AC_UpCount = model.GetUpCount("AC").ToString();
            this.AC_DnCount = model.GetDnCount("AC").ToString();
            this.AC_ContraCount = model.GetContraCount("AC").ToString();

            this.BC_UpCount = model.GetUpCount("BC").ToString();
            this.BC_DnCount = model.GetDnCount("BC").ToString();
            this.BC_ContraCount = model.GetContraCount("BC").ToString();

            this.ABC_UpCount = model.GetUpCount("ABC").ToString();
            this.ABC_DnCount = model.GetDnCount("ABC").ToString();
            this.ABC_ContraCount = model.GetContraCount("ABC").ToString();

            // The bound properties, brushes included, were read when DataContext was set; an
            // empty name tells every binding to read them again.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(string.Empty));
        }

        /// <summary>
        /// Filters the report with the model's gene list for an empty region key. The GO and sample
        /// selections are not cleared here, which differs from the region menu handlers.
        /// </summary>
        public void FilterAllRegionGenes()
        {
            List<string> geneKeys = model.GetAllGenes("");
            Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(geneKeys.ToArray(), true);
        }

        /// <summary>
        /// SetModel never assigns TSampleD and always collapses TSampleDVisibility, so the fourth
        /// label stays null and hidden.
        /// </summary>
        public string TSampleA { get; set; }
        public string TSampleB { get; set; }
        public string TSampleC { get; set; }
        public string TSampleD { get; set; }
        public System.Windows.Visibility TSampleAVisibility { get; set; }
        public System.Windows.Visibility TSampleBVisibility { get; set; }
        public System.Windows.Visibility TSampleCVisibility { get; set; }
        public System.Windows.Visibility TSampleDVisibility { get; set; }

        public string SampleAName { get; set; }
        public string SampleBName { get; set; }
        public string SampleCName { get; set; }
        /// <summary>
        /// The counts are kept as preformatted strings, and the setters raise no notification. New
        /// values reach the screen only through the single refresh at the end of SetModel.
        /// </summary>
        public string A_UpCount { get; set; }
        public string A_DnCount { get; set; } 
        public string B_UpCount { get; set; }
        public string B_DnCount { get; set; }             
        public string C_UpCount { get; set; }
        public string C_DnCount { get; set; }
        public string AB_UpCount { get; set; }
        public string AB_DnCount { get; set; }
        public string AB_ContraCount { get; set; }
        public string AC_UpCount { get; set; }
        public string AC_DnCount { get; set; }
        public string AC_ContraCount { get; set; }
        public string BC_UpCount { get; set; }
        public string BC_DnCount { get; set; }
        public string BC_ContraCount { get; set; }
        public string ABC_UpCount { get; set; }
        public string ABC_DnCount { get; set; }
        public string ABC_ContraCount { get; set; }

        /// <summary>
        /// Background right-click. Clearing selectRegion switches OnAll_Click to whole-model
        /// filtering and makes the Up, Dn and Contra handlers return early.
        /// </summary>
        void OnOpenMenu(object sender, MouseButtonEventArgs e)
        {
            ContextMenu contextMenu = this.FindResource("cmMenu") as ContextMenu;
            contextMenu.PlacementTarget = sender as Button;
            contextMenu.IsOpen = true;
            this.selectRegion = null;
        }

        /// <summary>
        /// Opens the single-set menu and remembers which of the three circles was clicked.
        /// </summary>
        void OnOpenMenuA(object sender, MouseButtonEventArgs e)
        {
            ContextMenu contextMenu = this.FindResource("cmMenuA") as ContextMenu;
            contextMenu.PlacementTarget = sender as Button;
            contextMenu.IsOpen = true;
            this.selectRegion = sender as Shape;
        }

        /// <summary>
        /// Opens the overlap menu and remembers which of the four overlap shapes was clicked.
        /// </summary>
        void OnOpenMenuB(object sender, MouseButtonEventArgs e)
        {
            ContextMenu contextMenu = this.FindResource("cmMenuB") as ContextMenu;
            contextMenu.PlacementTarget = sender as Button;
            contextMenu.IsOpen = true;
            this.selectRegion = sender as Shape;
        }

        /// <summary>
        /// The GO selection and the sample selection are cleared before filtering, so the report
        /// reflects only the chosen region's genes.
        /// </summary>
        private void OnUp_Click(object sender, RoutedEventArgs e)
        {
            if (this.selectRegion == null)
                return;

            Globals.ExDEGAAddIn.GetGOTool("").SelectGOClear();
            Globals.ExDEGAAddIn.GetAnalysisTool("").UnSelectSample();

            // The first six characters of the shape name are dropped, so "RegionBC" becomes "BC"
            // and "RegionC" becomes "C". A name shorter than six characters makes Remove throw.
            string region = selectRegion.Name.Remove(0, "region".Length);
            var geneKeys = model.GetUpGenes(region);
            Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(geneKeys.ToArray(), true);
        }

        /// <summary>
        /// Follows the same sequence as OnUp_Click, with the model returning the region's contra
        /// genes.
        /// </summary>
        private void OnContra_Click(object sender, RoutedEventArgs e)
        {
            if (this.selectRegion == null)
                return;

            Globals.ExDEGAAddIn.GetGOTool("").SelectGOClear();
            Globals.ExDEGAAddIn.GetAnalysisTool("").UnSelectSample();

            string region = selectRegion.Name.Remove(0, "region".Length);
            var geneKeys = model.GetContraGenes(region);
            Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(geneKeys.ToArray(), true);
        }

        /// <summary>
        /// Follows the same sequence as OnUp_Click, with the model returning the region's down
        /// genes.
        /// </summary>
        private void OnDn_Click(object sender, RoutedEventArgs e)
        {
            if (this.selectRegion == null)
                return;

            Globals.ExDEGAAddIn.GetGOTool("").SelectGOClear();
            Globals.ExDEGAAddIn.GetAnalysisTool("").UnSelectSample();

            string region = selectRegion.Name.Remove(0, "region".Length);
            var geneKeys = model.GetDnGenes(region);
            Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(geneKeys.ToArray(), true);
        }

        /// <summary>
        /// With no shape selected, it filters by the model's list for an empty key and skips
        /// clearing the GO and sample selections. With a shape selected, it clears both and filters
        /// by every gene the model lists for that region.
        /// </summary>
        private void OnAll_Click(object sender, RoutedEventArgs e)
        {
            if (this.selectRegion == null)
            {
                Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(model.GetAllGenes("").ToArray(), true);
            }
            else
            {
                Globals.ExDEGAAddIn.GetGOTool("").SelectGOClear();
                Globals.ExDEGAAddIn.GetAnalysisTool("").UnSelectSample();

                string region = selectRegion.Name.Remove(0, "region".Length);
                var geneKeys = model.GetAllGenes(region);
                Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(geneKeys.ToArray(), true);
            }
        }

        /// <summary>
        /// A WinForms dialog asks for a .png path. The control is then rendered at its current
        /// layout size and encoded as PNG into the opened file, and cancelling the dialog writes
        /// nothing.
        /// </summary>
        private void OnSaveGraphWithImage(object sender, RoutedEventArgs e)
        {

            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Filter = "Image Files (*.png)|*.png";
            sfd.RestoreDirectory = true;
            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Stream stream;
                if ((stream = sfd.OpenFile()) != null)
                {
                    // The size is truncated to whole pixels, so 520.9 x 410.4 becomes 520 x 410.
                    // At 96 DPI each device-independent unit becomes one pixel.
                    int width = (int)this.ActualWidth;
                    int height = (int)this.ActualHeight;

                    // Bitmap レンダリング 
                    RenderTargetBitmap bmp = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                    // Renders this control and everything drawn inside it, so the image shows
                    // exactly what the diagram currently displays, labels and counts included.
                    bmp.Render(this);
                    bmp.Freeze();

                    //   ファイルへ保存 
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bmp));
                    encoder.Save(stream);

                    stream.Close();
                }
            }
        }
    }
}
