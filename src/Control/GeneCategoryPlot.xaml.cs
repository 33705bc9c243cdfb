/*
 * Control that shows gene categories for one taxonomy type as a pie chart and can save that chart
 * as an image. Its GeneCategoryPlotViewModel comes from the XAML's DataContext, and the
 * constructor fills it with the requested type and group flag. While the plot is loaded, the
 * report's DataFilterViewModel is disabled, and it is re-enabled on unload. A context menu item
 * named PieSave leads through a save-file dialog to Save, which renders the chart element to a
 * bitmap.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Charts;
using Syncfusion.Windows.Shared;
using System.IO;
using System.Windows.Media.Imaging;

namespace ExcelAddIn1.Control
{
    /// <summary>
    /// GeneCategoryPlot.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class GeneCategoryPlot : UserControl
    {
        string taxType = string.Empty;

        public GeneCategoryPlot(string type, bool ifGroupChecked)
        {
            InitializeComponent();

            // InitializeComponent must run first so that DataContext holds the view model declared
            // in XAML. If DataContext is not a GeneCategoryPlotViewModel, vm is null and the next
            // line throws.
            ViewModel.GeneCategoryPlotViewModel vm = this.DataContext as ViewModel.GeneCategoryPlotViewModel;
            vm.TaxonType = type;
            vm.Update(type, ifGroupChecked);
        }

        private void OnPieChart_SelectionChanged(object sender, ChartSelectionChangedEventArgs e)
        {
            ViewModel.GeneCategoryPlotViewModel vm = this.DataContext as ViewModel.GeneCategoryPlotViewModel;

            // Only a data-point selection with both a series and a segment is forwarded to the
            // view model.
            if (e.IsDataPointSelection && e.SelectedSeries != null && e.SelectedSegment != null)
            {
                vm?.PieChart_Selected(e.SelectedSegment);
                System.Diagnostics.Debug.WriteLine(e.SelectedSegment.Item.ToString());
            }

        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The filter view model stays disabled while this plot is loaded. OnUnloaded restores
            // it, so the two handlers must stay paired.
            Globals.ExDEGAAddIn.CurrentReport.UserInfo.DataFilterViewModel.IsEnabled = false;

        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Globals.ExDEGAAddIn.CurrentReport.UserInfo.DataFilterViewModel.IsEnabled = true;
        }

        private void OnSave(object sender, RoutedEventArgs e)
        {
            // The clicked MenuItem's Name selects the action; names other than "PieSave" are
            // ignored.
            string key = (e.OriginalSource as MenuItem).Name.ToString();

            switch (key)
            {
                case "PieSave":
                    PiePlotSave();
                    break;
            }
        }

        private void PiePlotSave()
        {
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.FileName = "Untitled";
            sfd.Filter = "PNG(*.png)|*.png|JPEG(*.jpg,*.jpeg)|*.jpg;*.jpeg|Gif (*.gif)|*.gif|" +
                         "Bitmap(*.bmp)|*.bmp|All files (*.*)|*.*";
            if (sfd.ShowDialog() == true)
            {
                // Graph1 is the element that is rendered, so the saved image covers only that part
                // of the control.
                Save(Graph1, sfd.FileName);
            }
        }

        private void Save(FrameworkElement grid, string fileName)
        {

            FrameworkElement element = grid;
            String extension = null;

            // The extension is lowercased with the invariant culture, so "Chart.PNG" matches
            // ".png" and gets the PNG encoder.
            extension = new FileInfo(fileName).Extension.ToLower(System.Globalization.CultureInfo.InvariantCulture);


            BitmapEncoder encoder = null;
            switch (extension)
            {
                case ".bmp":
                    encoder = new BmpBitmapEncoder();
                    break;
                case ".jpg":
                case ".jpeg":
                    encoder = new JpegBitmapEncoder();
                    break;
                case ".png":
                    encoder = new PngBitmapEncoder();
                    break;
                case ".gif":
                    encoder = new GifBitmapEncoder();
                    break;
                case ".tif":
                case ".tiff":
                    encoder = new TiffBitmapEncoder();
                    break;
                case ".wdp":
                    encoder = new WmpBitmapEncoder();
                    break;
                default:
                    // Unknown extensions, including a name typed under "All files" without an
                    // extension, fall back to BMP while keeping the chosen file name.
                    encoder = new BmpBitmapEncoder();
                    break;
            }

            if (element != null)
            {

                // Size is the element's laid-out ActualWidth and ActualHeight truncated to whole
                // pixels. At 96 DPI one device-independent unit maps to one pixel, and Pbgra32
                // keeps the alpha channel.
                RenderTargetBitmap bitmap = new RenderTargetBitmap((int)element.ActualWidth,
                     (int)element.ActualHeight, 96, 96, PixelFormats.Pbgra32);
                bitmap.Render(element);
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                // File.Create overwrites any existing file with the chosen name.
                using (Stream stm = File.Create(fileName))
                {
                    encoder.Save(stm);
                    stm.Close();
                }
            }
        }
    }
}
