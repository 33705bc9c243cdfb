/*
 * Drives a volcano plot drawn with a Syncfusion scatter chart, reading all data and settings from
 * the VolcanoPlotViewModel in DataContext. UpdateGraph refreshes the view model and then recolors
 * the up and down point series and lines from the view model's color names. Saving resets the zoom
 * and scroll position, renders the grid element to an image file and restores both afterwards.
 * Gene annotations are added through the view model's Selected and removed here by matching
 * annotation text. The p-value buttons step through a fixed list, and the grid-line checkbox
 * stores a flag and redraws.
 */
using ExcelAddIn1.ViewModel;
using Syncfusion.UI.Xaml.Charts;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ExcelAddIn1.Control
{
    /// <summary>
    /// VolcanoPlot.xaml の相互作用ロジック
    /// </summary>
    public partial class VolcanoPlot : UserControl
    {
        #region private variable
        RepeatButton upbutton = null;
        RepeatButton downbutton = null;
        /// <summary>
        /// Set by the checkbox handlers and copied into the view model on each UpdateGraph.
        /// </summary>
        bool ShowGridLine = false;
        #endregion
        public VolcanoPlot()
        {
            InitializeComponent();
        }

        private void OnOption_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The sender must carry a MatrixTransform as its RenderTransform, because the as-cast
        /// gives null otherwise.
        /// </summary>
        private void Container_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            UIElement element = sender as UIElement;
            Point position = e.GetPosition(element);
            MatrixTransform transform = element.RenderTransform as MatrixTransform;
            Matrix matrix = transform.Matrix;
            // Each wheel step up multiplies the zoom by 1.1 and each step down divides by 1.1, so
            // two steps up give 1.21 and a step up followed by a step down returns to 1.
            double scale = e.Delta >= 0 ? 1.1 / 1 : 1 / 1.1;
            // The position is in the element's own untransformed coordinates, so prepending the
            // scale about it keeps the point under the cursor fixed on screen.
            matrix.ScaleAtPrepend(scale, scale, position.X, position.Y);
            element.RenderTransform = new MatrixTransform(matrix);

        }

        private void OnSave_Click(object sender, RoutedEventArgs e)
        {
            // The offsets are saved so the view can be restored after saving, and the scroll is
            // moved to the origin before the grid is rendered.
            double horizontalOffset = scrollviewer.HorizontalOffset;
            double verticalOffset = scrollviewer.VerticalOffset;
            scrollviewer.ScrollToHorizontalOffset(0);
            scrollviewer.ScrollToVerticalOffset(0);
            //現在の倍率を記録し、保存時は通常の倍率で保存する
            var context = this.DataContext as VolcanoPlotViewModel;
            // The zoom is restored below whether or not the dialog is confirmed.
            float scaling = context.ScaleValue;
            context.ScaleValue = 1;

            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.FileName = "Untitled";
            // The extension of the chosen name, not the filter index, picks the encoder in Save.
            dialog.Filter = "PNG(*.png)|*.png|JPEG(*.jpg,*.jpeg)|*.jpg;*.jpeg|Gif (*.gif)|*.gif|Bitmap(*.bmp)|*.bmp|All files (*.*)|*.*";

            if (dialog.ShowDialog() == true)
            {
                Save(grid, dialog.FileName);
            }
            context.ScaleValue = scaling;
            scrollviewer.ScrollToHorizontalOffset(horizontalOffset);
            scrollviewer.ScrollToVerticalOffset(verticalOffset);
        }


        private void OnPrint_Click(object sender, RoutedEventArgs e)
        {
            this.scatterchart.Print(HorizontalAlignment.Left, VerticalAlignment.Top, new Thickness(5, 5, 5, 5), false, true);
        }

        /// <summary>
        /// グラフの更新処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUpdatedGraph_Click(object sender, RoutedEventArgs e)
        {

            // Existing annotations are removed before the redraw, so gene labels from a previous
            // update do not remain.
            GeneSelectorAllRemove();
            UpdateGraph();
        }
        /// <summary>
        /// グラフの更新作業
        /// </summary>
        private void UpdateGraph()
        {
            var viewModel = (this.DataContext as VolcanoPlotViewModel);

            // Update runs first because the point lists read below set how many brushes are built.
            viewModel.Update();
            //グリッド線の表示非表示切り替え
            viewModel.IfShowGridLine = ShowGridLine;

            
            // Only the exact, case-sensitive names Red, Blue and Green change these defaults; any
            // other name keeps red for up points and green for down points.
            Color upColor = Colors.Red;
            Color downColor = Colors.Green;
            if (viewModel.UpColor == "Red")
            {
                upColor = Colors.Red;
            }
            if (viewModel.UpColor == "Blue")
            {
                upColor = Colors.Blue;
            }
            if (viewModel.UpColor == "Green")
            {
                upColor = Colors.Green;
            }
            if (viewModel.DownColor == "Red")
            {
                downColor = Colors.Red;
            }
            if (viewModel.DownColor == "Blue")
            {
                downColor = Colors.Blue;
            }
            if (viewModel.DownColor == "Green")
            {
                downColor = Colors.Green;
            }

            var colorModel = new ChartColorModel();
            // One identical brush is added per up point, so three up points give three red brushes
            // when UpColor is Red.
            foreach (ScatterModel data in viewModel.UpPoints)
            {
                colorModel.CustomBrushes.Add(new SolidColorBrush(upColor));
            }
            UpSeries.ColorModel = null;
            UpSeries.ColorModel = colorModel;

            var colorModel2 = new ChartColorModel();
            foreach (ScatterModel data in viewModel.DnPoints)
            {
                colorModel2.CustomBrushes.Add(new SolidColorBrush(downColor));
            }
            DnSeries.ColorModel = null;
            DnSeries.ColorModel = colorModel2;

            // Each threshold line gets a single brush in the same color as its point series.
            var colorModel3 = new ChartColorModel();
            colorModel3.CustomBrushes.Add(new SolidColorBrush(upColor));
            UpLine.ColorModel = null;
            UpLine.ColorModel = colorModel3;

            var colorModel4 = new ChartColorModel();
            colorModel4.CustomBrushes.Add(new SolidColorBrush(downColor));
            DnLine.ColorModel = null;
            DnLine.ColorModel = colorModel4;

            // Interior parses the raw color name with BrushConverter, so it accepts any WPF color
            // string, unlike the three names checked above.
            UpSeries.Interior = (SolidColorBrush)(new System.Windows.Media.BrushConverter()).ConvertFromString(viewModel.UpColor);
            DnSeries.Interior = (SolidColorBrush)(new System.Windows.Media.BrushConverter()).ConvertFromString(viewModel.DownColor);

            DnLine.Interior = (SolidColorBrush)(new System.Windows.Media.BrushConverter()).ConvertFromString(viewModel.DownColor);
            UpLine.Interior = (SolidColorBrush)(new System.Windows.Media.BrushConverter()).ConvertFromString(viewModel.UpColor);
        }

        void Save(FrameworkElement grid, string fileName)
        {
            FrameworkElement visual = grid;
            string extension = null;
            // Lowercasing with the invariant culture lets names such as PLOT.PNG match the cases
            // below.
            extension = new FileInfo(fileName).Extension.ToLower(CultureInfo.InvariantCulture);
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
                // Any other extension, including none or one typed under All files, is written as
                // BMP.
                default:
                    encoder = new BmpBitmapEncoder();
                    break;
            }
            if (visual != null)
            {
                // The size is the laid-out size truncated to whole pixels at 96 DPI, so an
                // ActualWidth of 640.7 gives 640 pixels.
                var bitmap = new RenderTargetBitmap((int)visual.ActualWidth, (int)visual.ActualHeight, 96, 96, PixelFormats.Pbgra32);

                bitmap.Render(visual);

                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                // File.Create replaces any existing file with the same name.
                using (var stream = File.Create(fileName))
                {
                    encoder.Save(stream);
                    stream.Close();
                }
            }
        }

        void OnSelectionChanged(object sender, ChartSelectionChangedEventArgs e)
        {
           var context = (this.DataContext as VolcanoPlotViewModel);
           // Only data-point selections that carry both a series and a segment reach the view
           // model.
           if ((e.IsDataPointSelection) && (e.SelectedSeries != null) && (e.SelectedSegment != null))
                context?.SelectedSegment(sender, e);
        }

        private void OnContextMenu_Click(object sender, RoutedEventArgs e)
        {
            // The clicked menu item's Name picks the action; only DeleteAll has an effect here.
            var result = (e.OriginalSource as System.Windows.Controls.MenuItem).Name.ToString();

            switch (result)
            {
                case "Selector":
                    break;
                case "DeleteAll":
                    GeneSelectorAllRemove();
                    break;
            }
        }

        /// <summary>
        /// 現在グラフにあるすべてのアノテーションを削除
        /// </summary>
        private void GeneSelectorAllRemove()
        {
            this.scatterchart.Annotations.Clear();
        }

        /// <summary>
        /// 単一のアノテーションを削除する
        /// </summary>
        /// <param name="gene"></param>
        private void AnnotationDelete(string gene)
        {
            // Each gene's label is expected at index i with its companion annotation just before
            // it at i - 1.
            for (int i = 0; i < this.scatterchart.Annotations.Count; i++)
            {
                if (this.scatterchart.Annotations[i].Text.Equals(gene))
                {
                    // Removing at i - 1 twice first drops the companion and then the label, which
                    // has shifted down into i - 1; for a match at index 1 both indexes 0 and 1 are
                    // cleared. The break stops after the first match.
                    this.scatterchart.Annotations.RemoveAt(i - 1);
                    this.scatterchart.Annotations.RemoveAt(i - 1);
                    break;
                }
            }
        }

        private void OnAnnotationDelete_Click(object sender, RoutedEventArgs e)
        {
            Debug.WriteLine("DeleteCommand");
            var menuItem = sender as System.Windows.Controls.MenuItem;
            // The gene name is the menu item's DataContext.
            AnnotationDelete((string)menuItem.DataContext);
        }

        private void OnAddCommand(object sender, RoutedEventArgs e)
        {
            Debug.WriteLine("AddCommand");


            var viewModel = DataContext as VolcanoPlotViewModel;

            string geneString = viewModel.GeneSelectList;
            // The list is split on CRLF with empty lines dropped, so "A\r\n\r\nB" gives A and B,
            // while lines separated by a bare LF stay joined in one entry.
            string[] geneRows = geneString.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var gene in geneRows)
            {
                // Each gene is passed with the chart to the view model's Selected.
                viewModel?.Selected(scatterchart, gene);
            }
        }
        /// <summary>
        /// 選択した遺伝子のアノテーションを削除する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDeleteCommand(object sender, RoutedEventArgs e)
        {
            Debug.WriteLine("DeleteCommand");
            var viewModel = DataContext as VolcanoPlotViewModel;

            string geneString = viewModel.GeneSelectList;
            string[] geneRows = geneString.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var gene in geneRows)
            {
                // Removes only the first label pair per gene.
                AnnotationDelete(gene);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void upbutton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var viewModel = DataContext as VolcanoPlotViewModel;
            var updown = sender as RepeatButton;
            // Both buttons share this handler and are told apart by Name; the p-value moves one
            // step along this list and stops at 10 and 110.
            var pvalue = new List<float> { 10, 30, 50, 70, 90, 110 };

            if (updown.Name == "upbutton")
            {
                // Example: 50 steps up to 70, and 110 stays at 110. A value not in the list gives
                // -1, which moves to 10.
                var index = pvalue.IndexOf(viewModel.pValue);
                index = Math.Min(index + 1, pvalue.Count - 1);
                viewModel.pValue = pvalue[index];
            }
            else
            {
                var index = pvalue.IndexOf(viewModel.pValue);

                // Example: 30 steps down to 10, and 10 stays at 10. A value not in the list also
                // ends at 10.
                index = Math.Max(index - 1, 0);

                viewModel.pValue = pvalue[index];
            }
          
        }
        /// <summary>
        /// Toggling grid lines reruns the whole UpdateGraph, including the view model's Update and
        /// recoloring, but unlike the update button it keeps the annotations.
        /// </summary>
        private void HandleCheck (object sender, RoutedEventArgs e)
        {
            ShowGridLine = true;
            UpdateGraph();
        }
        private void HandleUnchecked(object sender, RoutedEventArgs e)
        {
            ShowGridLine = false;
            UpdateGraph();
        }
    }
}
