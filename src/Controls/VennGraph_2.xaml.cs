/*
 * Shows a two-set Venn diagram whose brushes, labels and counts are bound to this control's own
 * properties, and turns right-clicks on its shapes into gene filters on the current report. The
 * constructor picks region brushes by theme name and wires the right-click handlers. SetModel then
 * fills the labels and the up, down and contra counts from the model and refreshes every binding
 * at once. A right-click stores the hit shape in selectRegion and opens a context menu. The Up,
 * Dn, Contra and All click handlers strip that shape's name down to a region key, ask the model
 * for that region's genes and pass them to the report. SetModel must run before any filter action,
 * because those handlers read model.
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
    /// VennGraph_2.xaml の相互作用ロジック
    /// </summary>
    public partial class VennGraph_2 : UserControl, IVennGraphController, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Assigned only in SetModel. The filter handlers and FilterAllRegionGenes dereference it,
        /// so calling them before SetModel throws NullReferenceException.
        /// </summary>
        private IVennDiagramModel model;
        /// <summary>
        /// Holds the shape that was last right-clicked, or null after a background right-click. The
        /// menu click handlers read it to choose a region, so the menu-opening handler must set it
        /// before a menu item runs.
        /// </summary>
        private Shape selectRegion = null;

        /// <summary>
        /// These are bound through DataContext = this. SetModel raises PropertyChanged, so values
        /// set after the bindings have first read them are shown once a model is set.
        /// </summary>
        public SolidColorBrush RegionAColor { get; set; }
        public SolidColorBrush RegionBColor { get; set; }
        public SolidColorBrush RegionABColor { get; set; }

        /// <summary>
        /// DataContext points at the control itself, so the XAML bindings resolve against the
        /// properties below. RegionA and RegionB share one menu handler and RegionAB gets another.
        /// The theme string then picks the brushes, and any string not matched below leaves all
        /// three brushes null.
        /// </summary>
        public VennGraph_2(string theme)
        {
            this.InitializeComponent();
            this.DataContext = this;

            this.mBackground.MouseRightButtonUp += OnOpenMenu;

            this.RegionA.MouseRightButtonUp += OnOpenMenuA;
            this.RegionB.MouseRightButtonUp += OnOpenMenuA;

            this.RegionAB.MouseRightButtonUp += OnOpenMenuB;

            switch (theme)
            {
                case "Common":
                    this.RegionAColor = BrushFromHex("#FF9AD4F6");
                    this.RegionBColor = BrushFromHex("#FFFED893");
                    this.RegionABColor = BrushFromHex("#FFA1C5BB");
                    break;

                case "Light":
                    this.RegionAColor = BrushFromHex("#FFFFFF99");
                    this.RegionBColor = BrushFromHex("#FFCCFFCC");
                    this.RegionABColor = BrushFromHex("#FFE6FFB3");
                    break;

                case "Dark":
                    this.RegionAColor = BrushFromHex("#FFFF9966");
                    this.RegionBColor = BrushFromHex("#FF99CC66");
                    this.RegionABColor = BrushFromHex("#FFCCB366");
                    break;

                // The fills have alpha 00 and are fully transparent, so the black strokes are what
                // keep the circles visible in this theme.
                case "Blank":
                    this.RegionA.Stroke = Brushes.Black;
                    this.RegionB.Stroke = Brushes.Black;
                    this.RegionAB.Stroke = Brushes.Black;
                    this.RegionAColor = BrushFromHex("#00FF0000");
                    this.RegionBColor = BrushFromHex("#00FF0000");
                    this.RegionABColor = BrushFromHex("#00FF0000");
                    break;
            }
        }
        /// <summary>
        /// Parses a color string such as "#FF9AD4F6" with BrushConverter. A string the converter
        /// cannot parse makes ConvertFrom throw.
        /// </summary>
        public SolidColorBrush BrushFromHex(string hexColorString)
        {
            return (SolidColorBrush)new BrushConverter().ConvertFrom(hexColorString); 
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// model.SampleNames must hold at least two names, or the index throws. Only the A and B
        /// labels are shown and the C and D labels are collapsed. Each region's counts are turned
        /// into strings for the text bindings, and only the overlap AB also gets a contra count.
        /// </summary>
        public void SetModel(IVennDiagramModel model)
        {
            this.model = model;
            this.TSampleA = "A - " + model.SampleNames[0];
            this.TSampleB = "B - " + model.SampleNames[1];

            this.TSampleAVisibility = System.Windows.Visibility.Visible;
            this.TSampleBVisibility = System.Windows.Visibility.Visible;
            this.TSampleCVisibility = System.Windows.Visibility.Collapsed;
            this.TSampleDVisibility = System.Windows.Visibility.Collapsed;

            this.SampleAName = model.SampleNames[0];
            this.SampleBName = model.SampleNames[1];

            this.A_UpCount = model.GetUpCount("A").ToString();
            this.A_DnCount = model.GetDnCount("A").ToString();
            this.B_UpCount = model.GetUpCount("B").ToString();
            this.B_DnCount = model.GetDnCount("B").ToString();

            this.AB_UpCount = model.GetUpCount("AB").ToString();
            this.AB_DnCount = model.GetDnCount("AB").ToString();
            this.AB_ContraCount = model.GetContraCount("AB").ToString();

            // The bound properties, brushes included, were read when DataContext was set; an
            // empty name tells every binding to read them again.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(string.Empty));
        }

        /// <summary>
        /// Passes the model's gene list for an empty region key straight to the report. Unlike the
        /// menu handlers, it does not clear the GO or sample selection first.
        /// </summary>
        public void FilterAllRegionGenes()
        {
            List<string> geneKeys = model.GetAllGenes("");
            Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(geneKeys.ToArray(), true);
        }

        /// <summary>
        /// SetModel never assigns TSampleC or TSampleD and always collapses their visibility, so
        /// they stay null and hidden in this control.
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
        /// <summary>
        /// The counts are kept as preformatted strings. Plain auto-properties raise no notification
        /// themselves, so new values appear only through the refresh at the end of SetModel.
        /// </summary>
        public string A_UpCount { get; set; }
        public string A_DnCount { get; set; } 
        public string B_UpCount { get; set; }
        public string B_DnCount { get; set; }
        public string AB_UpCount { get; set; }
        public string AB_DnCount { get; set; }
        public string AB_ContraCount { get; set; }
                
        /// <summary>
        /// Background right-click. Clearing selectRegion makes OnAll_Click filter by the whole
        /// model, while the Up, Dn and Contra handlers return without doing anything.
        /// </summary>
        void OnOpenMenu(object sender, MouseButtonEventArgs e)
        {
            ContextMenu contextMenu = this.FindResource("cmMenu") as ContextMenu;
            contextMenu.PlacementTarget = sender as Button;
            contextMenu.IsOpen = true;
            this.selectRegion = null;
        }

        /// <summary>
        /// Shared by RegionA and RegionB. It records the clicked shape so the later menu choice
        /// knows which single-set region to filter.
        /// </summary>
        void OnOpenMenuA(object sender, MouseButtonEventArgs e)
        {
            ContextMenu contextMenu = this.FindResource("cmMenuA") as ContextMenu;
            contextMenu.PlacementTarget = sender as Button;
            contextMenu.IsOpen = true;
            this.selectRegion = sender as Shape;
        }

        /// <summary>
        /// Used by the overlap shape RegionAB. It opens its own menu resource but records the
        /// selection the same way.
        /// </summary>
        void OnOpenMenuB(object sender, MouseButtonEventArgs e)
        {
            ContextMenu contextMenu = this.FindResource("cmMenuB") as ContextMenu;
            contextMenu.PlacementTarget = sender as Button;
            contextMenu.IsOpen = true;
            this.selectRegion = sender as Shape;
        }

        /// <summary>
        /// The GO selection and the sample selection are cleared before the filter is applied, so
        /// the report is filtered only by the region's genes.
        /// </summary>
        private void OnUp_Click(object sender, RoutedEventArgs e)
        {
            if (this.selectRegion == null)
                return;

            Globals.ExDEGAAddIn.GetGOTool("").SelectGOClear();
            Globals.ExDEGAAddIn.GetAnalysisTool("").UnSelectSample();

            // The first six characters of the shape name are dropped to get the model's region
            // key: "RegionAB" becomes "AB" and "RegionA" becomes "A". A name shorter than six
            // characters makes Remove throw.
            string region = selectRegion.Name.Remove(0, "region".Length);
            var geneKeys = model.GetUpGenes(region);
            Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(geneKeys.ToArray(), true);
        }

        /// <summary>
        /// Same steps as OnUp_Click, but the model is asked for the region's contra genes.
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
        /// Same steps as OnUp_Click, but the model is asked for the region's down genes.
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
        /// With no shape selected, it filters by the model's list for an empty key and leaves the
        /// GO and sample selections as they are. With a shape selected, it clears both selections
        /// and filters by that region's full gene list.
        /// </summary>
        private void OnAll_Click(object sender, RoutedEventArgs e)
        {
            if(this.selectRegion == null)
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
        /// Asks for a .png path in a WinForms dialog and writes a snapshot of the control at its
        /// current layout size. Cancelling the dialog writes nothing.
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
                    // The size is truncated to whole pixels, so 400.6 x 300.2 becomes 400 x 300.
                    // At 96 DPI one device-independent unit maps to one pixel, so the image
                    // matches the on-screen size.
                    int width = (int)this.ActualWidth;
                    int height = (int)this.ActualHeight;

                    // Bitmap レンダリング 
                    RenderTargetBitmap bmp = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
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
