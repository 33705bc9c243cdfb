using Syncfusion.UI.Xaml.Charts;

namespace ExcelAddIn1.ViewModel
{
    /// <summary>
    /// A label box on a chart with a line from the labelled point to the box.
    /// </summary>
    public class LineRectangleAnnotation : RectangleAnnotation
    {
        /// <summary>
        /// Adds the line from the point (x, y) to the box's first corner. Call it before the box is
        /// added, so the line stands just before the box in the chart's annotations.
        /// </summary>
        public void AddLine(SfChart chart, double x, double y)
        {
            LineAnnotation line = new LineAnnotation()
            {
                CoordinateUnit = CoordinateUnit.Axis,
                Text = string.Empty,
                X1 = x,
                Y1 = y,
                X2 = X1,
                Y2 = Y1,
            };
            chart.Annotations.Add(line);
        }
    }
}
