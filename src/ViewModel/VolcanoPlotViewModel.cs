/*
 * View model for a scatter chart of one compare group from the add-in's current report. Each row
 * is plotted with its <compare>_CLR column on X and log10 of its <compare>_W column on Y. The
 * constructor fills the compare-group and color pick lists from the report. After SelectedValue is
 * set, Update splits rows at the pValue threshold into UpPoints and DnPoints, fits the axis ranges
 * and builds the threshold line. Selected and SelectedSegment read the same table and columns to
 * add a draggable label annotation to an SfChart at the point's drawn position.
 */
namespace ExcelAddIn1.ViewModel
{
    using Syncfusion.UI.Xaml.Charts;
    using Syncfusion.Windows.Shared;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// ViewModel of the Volcano plot.
    /// </summary>
    public class VolcanoPlotViewModel : NotificationObject
    {
        /// <summary>
        /// One CompareEntry per name in the report's CompareGroups, built in the constructor; stays
        /// null if the constructor's try block throws.
        /// </summary>
        private readonly CollectionView compareEntries;
        private ZoomEntry zoom;
        /// <summary>
        /// Both lists hold the same three color names in different orders, so each list starts with
        /// the matching UpColor or DownColor default.
        /// </summary>
        private readonly CollectionView colorList;
        private readonly CollectionView colorList2;
        public bool IfShowGridLine
        {
            get { return this.ifShowGridLine; }
            set
            {
                this.ifShowGridLine = value;
                this.RaisePropertyChanged("IfShowGridLine");
            }
        }
        public bool IsUpdated
        {
            get { return this.isUpdated; }
            set
            {
                this.isUpdated = value;
                this.RaisePropertyChanged("IsUpdated");
            }
        }
        /// <summary>
        /// Implements the CompareEntries.
        /// </summary>
        public CollectionView CompareEntries
        {
            get { return this.compareEntries; }
        }
        /// <summary>
        /// Column prefix for every lookup: Update, Selected and SelectedSegment read
        /// &lt;SelectedValue&gt;_CLR and &lt;SelectedValue&gt;_W, so it must name an existing group
        /// before any of them runs; setting it raises no notification.
        /// </summary>
        public string SelectedValue { get; set; }

        /// <summary>
        /// Threshold on the W column: rows with W at or above it become up points, rows below it
        /// down points, and the threshold line sits at log10(pValue), about 1.70 for the default
        /// 50.
        /// </summary>
        public float pValue
        {
            get { return this.pvalue; }
            set
            {
                this.pvalue = value;
                this.RaisePropertyChanged("pValue");
            }
        }

        /// <summary>
        /// Implements the Zoom.
        /// </summary>
        public ZoomEntry Zoom
        {
            get
            {
                return this.zoom;
            }

            // Zoom raises no notification of its own; it derives ScaleValue as the enum's integer
            // value over 100, e.g. a member with value 80 gives 0.8, and ScaleValue notifies.
            set
            {
                this.zoom = value;
                this.ScaleValue = 0.01f * (int)this.zoom;
            }
        }

        public float FoldValue { get; set; } = 2.0f;

        /// <summary>
        /// Implements the Scale value change.
        /// </summary>
        public float ScaleValue
        {
            get
            {
                return this.scaleValue;
            }

            set
            {
                this.scaleValue = value;
                this.RaisePropertyChanged("ScaleValue");
            }
        }

        /// <summary>
        /// Font size given to every label annotation created by Selected and SelectedSegment.
        /// </summary>
        public double FontValue { get; set; } = 18;

        public CollectionView ColorList
        {
            get { return this.colorList; }
        }
        public CollectionView ColorList2
        {
            get { return this.colorList2; }
        }
        public string UpColor {get;set;} = "Red";
        public string DownColor {get;set;} = "Green";

        /// <summary>
        /// Implements the Title Change.
        /// </summary>
        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
                this.RaisePropertyChanged("Title");
            }
        }
        /// <summary>
        /// Implements the XAxis Name Change.
        /// </summary>
        public string XAxisName
        {
            get
            {
                return this.xAxisName;
            }

            set
            {
                this.xAxisName = value;
                this.RaisePropertyChanged("XAxisName");
            }
        }

        /// <summary>
        /// Implements the XMin value Changed.
        /// </summary>
        public float XMinimum
        {
            get
            {
                return this.xMinimum;
            }

            set
            {
                this.xMinimum = value;
                this.RaisePropertyChanged("XMinimum");
            }
        }

        /// <summary>
        /// Implements the XMax value Changed.
        /// </summary>
        public float XMaximum
        {
            get
            {
                return this.xMaximum;
            }

            set
            {
                this.xMaximum = value;
                this.RaisePropertyChanged("XMaximum");
            }
        }

        /// <summary>
        /// Implements the YAxis Name Change.
        /// </summary>
        public string YAxisName
        {
            get
            {
                return this.yAxisName;
            }

            set
            {
                this.yAxisName = value;
                this.RaisePropertyChanged("YAxisName");
            }
        }

        /// <summary>
        /// Implements the YMin value Changed.
        /// </summary>
        public float YMinimum
        {
            get
            {
                return this.yMinimum;
            }

            set
            {
                this.yMinimum = value;
                this.RaisePropertyChanged("YMinimum");
            }
        }

        /// <summary>
        /// Implements the YMax value Changed.
        /// </summary>
        public float YMaximum
        {
            get
            {
                return this.yMaximum;
            }

            set
            {
                this.yMaximum = value;
                this.RaisePropertyChanged("YMaximum");
            }
        }

        /// <summary>
        /// UpPoints
        /// </summary>
        public ObservableCollection<ScatterModel> UpPoints
        {
            get;
            set;
        }
        public ObservableCollection<ScatterModel> DnPoints
        {
            get;
            set;
        }
        public ObservableCollection<ScatterModel> OtherPoints
        {
            get;
            set;
        }

        /// <summary>
        /// Data source of the Line series.
        /// </summary>
        public ObservableCollection<LineModel> DataLine1
        {
            get;
            set;
        }
        public string GeneSelectList
        {
            get;
            set;
        }
        /// <summary>
        /// Axis bounds start at zero and only become meaningful once Update has computed them.
        /// </summary>
        private float pvalue = 50;
        private float scaleValue = 1f;
        private string title = "Sample / Control";
        private string xAxisName = "CLR";
        private float xMinimum = 0;
        private float xMaximum = 0;
        private string yAxisName = "W";
        private float yMinimum = 0;
        private float yMaximum = 0;
        private bool ifShowGridLine = false;
        private bool isUpdated = false;

        /// <summary>
        /// Initializes a new instance of the  <see cref="VolcanoPlotViewModel"/> class.
        /// </summary>
        public VolcanoPlotViewModel()
        {
            // Any exception here, such as a null current report, is swallowed and leaves the
            // compare and color lists null; Zoom is still set below.
            try
            {
                // Entries follow the report's group order; a repeated group name gives a repeated
                // entry.
                var report = Globals.ExDEGAAddIn.CurrentReport;
                IList<CompareEntry> studyEntries = new List<CompareEntry>();
                foreach (var item in report.CompareGroups)
                {
                    studyEntries.Add( new CompareEntry(item));
                }
                this.compareEntries = new CollectionView(studyEntries);


                IList<String> colorStrList = new List<string>();
                IList<String> colorStrList2 = new List<string>();
                colorStrList.Add("Red");
                colorStrList.Add("Green");
                colorStrList.Add("Blue");

                colorStrList2.Add("Green");
                colorStrList2.Add("Red");
                colorStrList2.Add("Blue"); 

                this.colorList = new CollectionView(colorStrList);
                this.colorList2 = new CollectionView(colorStrList2);
            }
            catch (Exception)
            {
                
            }
            // Goes through the Zoom setter so the new view model also starts with the matching
            // ScaleValue.
            this.Zoom = ZoomEntry.ZOOM80;

        }

        /// <summary>
        /// Called when [update].
        /// </summary>
        public void Update()
        {
            // Needs a current report and a SelectedValue whose _CLR and _W columns hold non-null
            // doubles: Field<double> throws on DBNull, and Min and Max throw on a table with no
            // rows.
            var report = Globals.ExDEGAAddIn.CurrentReport;
            var table = report.GetDataTable();

            string compare = this.SelectedValue;

            // The chart title becomes the group name, replacing the default "Sample / Control".
            this.Title = compare;

            // The X range is made symmetric about zero: both ends are floored, and the larger
            // magnitude plus one becomes the half-width. E.g. CLR from -3.7 to 2.2 floors to -4
            // and 2, giving xabs 5 and a range of -5 to 5.
            this.XMinimum = (float)Math.Floor(table.AsEnumerable().Select(r => r.Field<double>(compare + "_CLR")).Min());
            this.XMaximum = (float)Math.Floor(table.AsEnumerable().Select(r => r.Field<double>(compare + "_CLR")).Max());

            var xabs = Math.Max( Math.Abs(this.XMinimum),Math.Abs(this.XMaximum))+1;

            this.XMinimum = -xabs;
            this.XMaximum = xabs;

            // The points are drawn at log10(W), and at 0 where W is 0, so the minimum is taken of
            // those values.
            this.YMinimum = (float)Math.Floor(table.AsEnumerable().Select(r => r.Field<double>(compare + "_W")).Select(w => w == 0 ? 0 : Math.Log10(w)).Min());
            // Log10 of the floored largest W plus 100 leaves headroom above the highest point,
            // e.g. a maximum W of 900.4 floors to 900 and gives log10(1000) = 3.
            this.YMaximum = (float)Math.Log10(Math.Floor(table.AsEnumerable().Select(r => r.Field<double>(compare + "_W")).Max())+100);

            string expression = "";
            // The invariant culture keeps a '.' decimal separator in the filter whatever the
            // user's locale; the brackets let the column name contain spaces or other special
            // characters.
            expression = "([" + compare + "_W] >= " + pValue.ToString(CultureInfo.InvariantCulture) + ")";
            var upRows = table.Select(expression);
            var upx = upRows.AsEnumerable().Select(r => r.Field<double>(compare + "_CLR")).ToList();
            // No zero check is made here; with the default pValue of 50 every up row has W of at
            // least 50, so the logarithm is finite.
            var upy = upRows.AsEnumerable().Select(r => Math.Log10(r.Field<double>(compare + "_W"))).ToList();
            this.UpPoints = new ObservableCollection<ScatterModel>();

            for (int i = 0; i < upx.Count; i++)
            {
                this.UpPoints.Add(new ScatterModel
                {
                    XValue = upx[i],
                    YValue = upy[i],
                });

            }

            // The complementary filter, so the two selects split the rows at pValue.
            expression = "([" + compare + "_W] < " + pValue.ToString(CultureInfo.InvariantCulture) + ")";
            var dnRows = table.Select(expression);
            var dnx = dnRows.AsEnumerable().Select(r => r.Field<double>(compare + "_CLR")).ToList();
            var dny = dnRows.AsEnumerable().Select(r => Math.Log10(r.Field<double>(compare + "_W"))).ToList();

            // log10(0) is negative infinity; such rows are drawn at 0 instead, the same value
            // YMinimum and the lookups in Selected and SelectedSegment assume.
            for (int i = 0; i < dny.Count; i++)
            {
                if (double.IsNegativeInfinity(dny[i]))
                {
                    dny[i] = 0;
                }
            }



            this.DnPoints = new ObservableCollection<ScatterModel>();

            for (int i = 0; i < dnx.Count; i++)
            {
                this.DnPoints.Add(new ScatterModel
                {
                    XValue = dnx[i],
                    YValue = dny[i],
                });

            }

            // Two points spanning the full symmetric X range at the threshold's height make a
            // horizontal line; it is built after the X bounds are final.
            this.DataLine1 = new ObservableCollection<LineModel>
            {
                new LineModel { X = this.XMinimum, Y = Math.Log10(this.pValue)},
                new LineModel { X = this.XMaximum, Y = Math.Log10(this.pValue)}

            };


            // The point and line collections are plain auto-properties, so the new instances reach
            // bound series only through these explicit notifications.
            this.RaisePropertyChanged("UpPoints");
            this.RaisePropertyChanged("DnPoints");
            this.RaisePropertyChanged("DataLine1");

            // Set last, so whatever reacts to IsUpdated finds the points, line and axis bounds
            // already replaced; the setter notifies even when the value was already true.
            this.IsUpdated = true;
        }

        /// <summary>
        /// Labels the row whose ASV column equals id; an unknown id adds nothing, and when several
        /// rows share the id only the first is labelled.
        /// </summary>
        public void Selected(SfChart sfChart, string id)
        {
            var report = Globals.ExDEGAAddIn.CurrentReport;
            var table = report.GetDataTable();

            // Single quotes are doubled so id stays one literal in the filter, e.g. a'b becomes
            // 'a''b'; a null id is treated as an empty string.
            var expression = "([ASV] = '" + (id ?? string.Empty).Replace("'", "''") + "')";
            var dRows = table.Select(expression);

            if (dRows.Length!=0)
            {
                var compare = this.SelectedValue;
                double x = (double)dRows[0][compare + "_CLR"];
                // The point is drawn at log10(W), or at 0 where W is 0, as Update draws it.
                double w = (double)dRows[0][compare + "_W"];
                double y = w == 0 ? 0 : Math.Log10(w);
                LineRectangleAnnotation shapeAnnotation = new LineRectangleAnnotation()
                {
                    CoordinateUnit = CoordinateUnit.Axis,
                    FontSize = this.FontValue,
                    ContentTemplate = sfChart.Resources["contentTemplate"] as DataTemplate,
                    HorizontalTextAlignment = HorizontalAlignment.Center,
                    VerticalTextAlignment = VerticalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    CanDrag = true,
                    Stroke = null,
                    Fill = null,
                };

                // The label box is sized in pixels and converted to axis units: the values 80
                // pixels right of the X zero and 20 pixels below the Y zero give its width and
                // height in data units at the chart's current scale.
                var x1 = sfChart.ValueToPoint(sfChart.PrimaryAxis, 0);
                var y1 = sfChart.ValueToPoint(sfChart.SecondaryAxis, 0);
                x1 = x1 + 80;
                y1 = y1 + 20;
                var x2 = sfChart.PointToValue(sfChart.PrimaryAxis, new Point(x1, 0));
                var y2 = sfChart.PointToValue(sfChart.SecondaryAxis, new Point(0, y1));

                // y0Value is computed exactly as y2, so Y2 = Y1 + y2 lands back on the point's own
                // y. Screen Y grows downward, so on an axis rising upward y0Value is negative and
                // the box sits above the point.
                var y0 = sfChart.ValueToPoint(sfChart.SecondaryAxis, 0);
                y0 = y0 + 20;
                var y0Value = sfChart.PointToValue(sfChart.SecondaryAxis, new Point(0, y0));
                // GetGeneSymbol names the symbol column; the as cast turns DBNull into null
                // instead of throwing.
                string geneSymbol = dRows[0][report.GetGeneSymbol()] as string;
                // An empty or missing symbol falls back to the primary key, so the label text is
                // never empty.
                if (string.IsNullOrEmpty(geneSymbol))
                {
                    geneSymbol = (string)dRows[0][report.PrimaryKey];
                }




                shapeAnnotation.Text = geneSymbol;
                shapeAnnotation.X1 = x;
                shapeAnnotation.Y1 = y- y0Value;
                shapeAnnotation.X2 = (double)shapeAnnotation.X1 + x2;
                shapeAnnotation.Y2 = (double)shapeAnnotation.Y1 + y2;
                // AddLine is given the point's own chart coordinates, not the box corners.
                shapeAnnotation.AddLine(sfChart, x, y);
                sfChart.Annotations.Add(shapeAnnotation);

            }


        }

        /// <summary>
        /// Expects sender to be an SfChart whose selected segment item is a List&lt;object&gt; of
        /// ScatterModel; SelectedIndex picks the clicked point, which gets the same kind of label
        /// Selected builds.
        /// </summary>
        public void SelectedSegment(object sender,ChartSelectionChangedEventArgs e)
        {
            SfChart sfChart = sender as SfChart;
            var point = (e.SelectedSegment.Item as List<object>)[e.SelectedIndex] as ScatterModel;

            var report = Globals.ExDEGAAddIn.CurrentReport;
            var table = report.GetDataTable();
            var compare = this.SelectedValue;
            var compareCLR = compare + "_CLR";
            var compareW = compare + "_W";
            // Rows are matched by value rather than by key, against the values the point was drawn
            // at: CLR, and log10(W) or 0 where W is 0. When several rows share both values, only
            // the first one gets a label.
            var dRows = table.AsEnumerable().Where(r => r.Field<double>(compareCLR) == point.XValue
                && (r.Field<double>(compareW) == 0 ? 0 : Math.Log10(r.Field<double>(compareW))) == point.YValue).ToArray();

            // Exact double equality holds only because YValue came from the same Log10 on the same
            // stored W in Update. Any change to how Update derives Y must be mirrored in the
            // match, or no row matches and no label is added.
            if (dRows.Length != 0)
            {
                LineRectangleAnnotation shapeAnnotation = new LineRectangleAnnotation()
                {
                    CoordinateUnit = CoordinateUnit.Axis,
                    FontSize = this.FontValue,
                    ContentTemplate = sfChart.Resources["contentTemplate"] as DataTemplate,
                    HorizontalTextAlignment = HorizontalAlignment.Center,
                    VerticalTextAlignment = VerticalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    CanDrag = true,
                    Stroke = null,
                    Fill = null,
                };

                // Same pixel-to-axis sizing as in Selected; Y2 again returns to the point's y.
                var x1 = sfChart.ValueToPoint(sfChart.PrimaryAxis, 0);
                var y1 = sfChart.ValueToPoint(sfChart.SecondaryAxis, 0);
                x1 = x1 + 80;
                y1 = y1 + 20;
                var x2 = sfChart.PointToValue(sfChart.PrimaryAxis, new Point(x1, 0));
                var y2 = sfChart.PointToValue(sfChart.SecondaryAxis, new Point(0, y1));

                var y0 = sfChart.ValueToPoint(sfChart.SecondaryAxis, 0);
                y0 = y0 + 20;
                var y0Value = sfChart.PointToValue(sfChart.SecondaryAxis, new Point(0, y0));
                string geneSymbol = dRows[0][report.GetGeneSymbol()] as string;
                if (string.IsNullOrEmpty(geneSymbol))
                {
                    geneSymbol = (string)dRows[0][report.PrimaryKey];
                }

                shapeAnnotation.Text = geneSymbol;
                // The clicked point's stored coordinates are used directly rather than recomputed
                // from the row.
                shapeAnnotation.X1 = point.XValue;
                shapeAnnotation.Y1 = point.YValue - y0Value;
                shapeAnnotation.X2 = (double)shapeAnnotation.X1 + x2;
                shapeAnnotation.Y2 = (double)shapeAnnotation.Y1 + y2;
                shapeAnnotation.AddLine(sfChart, point.XValue, point.YValue);
                sfChart.Annotations.Add(shapeAnnotation);

            }
        }
  
        /// <summary>
        /// Item type of CompareEntries; ToString returns Name, so item controls without a template
        /// display the group name.
        /// </summary>
        public class CompareEntry
        {
            public string Name { get; set; }
            
            public CompareEntry(string name)
            {
                Name = name;
            }
            public override string ToString()
            {
                return Name;
            }
        }
    }
}
