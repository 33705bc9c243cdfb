// Stand-in for the Syncfusion WPF controls (charts, data grid, shared controls), which are not served here.
// Compile stand-ins only: the members the add-in's XAML and code use, as plain WPF controls that draw nothing.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Charts")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Grid")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Shared")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Syncfusion.Windows.Shared
{
    /// <summary>Plain INotifyPropertyChanged base of the view models.</summary>
    public class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class ChromelessWindow : Window
    {
    }

    public class UpDown : Control
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double?), typeof(UpDown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}

namespace Syncfusion.Windows.Controls
{
    /// <summary>Marks the namespace, which the add-in imports but uses nothing of.</summary>
    public static class ControlsNamespace
    {
    }
}

namespace Syncfusion.UI.Xaml.Grid
{
    public class SfDataGrid : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(object), typeof(SfDataGrid));

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public bool AllowEditing { get; set; }
    }

    public class GridSelectionChangedEventArgs : EventArgs
    {
    }
}

namespace Syncfusion.UI.Xaml.Charts
{
    public enum CoordinateUnit { Pixel, Axis }

    public class ChartColorModel
    {
        public ObservableCollection<Brush> CustomBrushes { get; } = new ObservableCollection<Brush>();
    }

    public class ChartAxis : FrameworkElement
    {
        public static readonly DependencyProperty ShowGridLinesProperty =
            DependencyProperty.Register("ShowGridLines", typeof(bool), typeof(ChartAxis), new PropertyMetadata(true));

        public bool ShowGridLines
        {
            get { return (bool)GetValue(ShowGridLinesProperty); }
            set { SetValue(ShowGridLinesProperty, value); }
        }
    }

    public class NumericalAxis : ChartAxis
    {
    }

    public class ChartBehavior : FrameworkElement
    {
    }

    public class ChartSelectionBehavior : ChartBehavior
    {
        public bool EnableSegmentSelection { get; set; }
    }

    public class ChartSegment
    {
        public object Item { get; set; }
    }

    public class ChartSeries : FrameworkElement
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(object), typeof(ChartSeries));

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
        public ChartColorModel ColorModel { get; set; }
        public Brush Interior { get; set; }
    }

    public class PieSeries : ChartSeries
    {
    }

    public class FastScatterBitmapSeries : ChartSeries
    {
    }

    public class FastLineSeries : ChartSeries
    {
    }

    public class ChartSelectionChangedEventArgs : EventArgs
    {
        public bool IsDataPointSelection { get; set; }
        public ChartSeries SelectedSeries { get; set; }
        public ChartSegment SelectedSegment { get; set; }
        public int SelectedIndex { get; set; }
    }

    public class Annotation : ContentControl
    {
        public CoordinateUnit CoordinateUnit { get; set; }
        public string Text { get; set; }
        public object X1 { get; set; }
        public object Y1 { get; set; }
        public bool CanDrag { get; set; }
        public HorizontalAlignment HorizontalTextAlignment { get; set; }
        public VerticalAlignment VerticalTextAlignment { get; set; }
    }

    public class ShapeAnnotation : Annotation
    {
        public object X2 { get; set; }
        public object Y2 { get; set; }
        public Brush Stroke { get; set; }
        public Brush Fill { get; set; }
    }

    public class RectangleAnnotation : ShapeAnnotation
    {
    }

    public class LineAnnotation : ShapeAnnotation
    {
    }

    [ContentProperty("Series")]
    public class SfChart : Control
    {
        public object Header { get; set; }
        public ObservableCollection<ChartBehavior> Behaviors { get; } = new ObservableCollection<ChartBehavior>();
        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();
        public ObservableCollection<Annotation> Annotations { get; } = new ObservableCollection<Annotation>();
        public ChartAxis PrimaryAxis { get; set; }
        public ChartAxis SecondaryAxis { get; set; }

        /// <summary>
        /// This stub never raises SelectionChanged, whereas Syncfusion's SfChart raises it when a
        /// selection behavior selects a segment or series.
        /// </summary>
        public event EventHandler<ChartSelectionChangedEventArgs> SelectionChanged;

        /// <summary>Axis value to a pixel offset along the axis: a linear scale of one pixel per unit.</summary>
        public double ValueToPoint(ChartAxis axis, double value)
        {
            // Syncfusion's SfChart maps through the axis's visible range and rendered size, but
            // this stub ignores both: 2.5 gives -2.5 on SecondaryAxis and 2.5 on any other axis.
            return axis == SecondaryAxis ? -value : value;
        }

        /// <summary>Inverse of ValueToPoint.</summary>
        public double PointToValue(ChartAxis axis, Point point)
        {
            // As in ValueToPoint, no range or size is used: the secondary axis takes the negated
            // Y, and any other axis takes X as it stands.
            return axis == SecondaryAxis ? -point.Y : point.X;
        }

        /// <summary>
        /// The body is empty, so nothing is printed, unlike Syncfusion's SfChart, which prints the
        /// chart.
        /// </summary>
        public void Print(HorizontalAlignment horizontal, VerticalAlignment vertical, Thickness margin, bool isLandscape, bool shrinkToFit)
        {
        }
    }
}

namespace Xceed.Wpf.Toolkit
{
    /// <summary>Stand-in for the Xceed toolkit's BusyIndicator: a content control with a busy flag.</summary>
    public class BusyIndicator : ContentControl
    {
        public bool IsBusy { get; set; }
        public object BusyContent { get; set; }
    }
}

namespace WpfPageTransitions
{
    /// <summary>Stand-in for WpfPageTransitions: shows the page it is given, without animation.</summary>
    public enum PageTransitionType { Fade, Slide, SlideAndFade, Grow, GrowAndFade, Flip, FlipAndFade, Spin, SpinAndFade }

    public class PageTransition : ContentControl
    {
        public PageTransitionType TransitionType { get; set; }

        public void ShowPage(UserControl newPage)
        {
            Content = newPage;
        }
    }
}
