/*
 * Builds the data for a scatter chart that plots each row of the current report's table as control
 * value (X) against sample value (Y), for the comparison named in SelectedValue. The constructor
 * fills the comparison and colour pick lists. Update reads the table and gives both axes one
 * shared range. It draws the diagonal and two fold-change lines, and splits the rows into up, down
 * and unchanged point sets using the comparison's log2 fold-change column. SelectedSegment and
 * Selected add a draggable label box to the chart for a clicked point or a looked-up key, while
 * Selected2 only reports whether the key exists.
 */
namespace ExcelAddIn1.ViewModel
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.Globalization;
	using System.Linq;
	using System.Windows;
	using System.Windows.Data;
	using Syncfusion.UI.Xaml.Charts;
	using Syncfusion.Windows.Shared;

	public class ScatterPlotViewModel : NotificationObject
	{
		/// <summary>
		/// Update sets this to true once it has finished, and every set raises a change
		/// notification.
		/// </summary>
		public bool IsUpdated
		{
			get
			{
				return this.isUpdated;
			}

			set
			{
				this.isUpdated = value;
				this.RaisePropertyChanged(nameof(this.IsUpdated));
			}
		}

		private bool isUpdated = false;

		private CollectionView compareEntries;

		/// <summary>
		/// Built once in the constructor from the report's comparison names. It stays null if the
		/// constructor's setup throws.
		/// </summary>
		public CollectionView CompareEntries
		{
			get
			{
				return this.compareEntries;
			}
		}
		/// <summary>
		/// Comparison key read by Update, SelectedSegment and Selected to find the control and
		/// sample names and the key_FC_Log2 column. It must name a comparison in the report before
		/// those methods run.
		/// </summary>
		public string SelectedValue { get; set; }

		private CollectionView colorList;

		/// <summary>
		/// Colour choices for up points. ColorList2 holds the same three names with Green first,
		/// for down points.
		/// </summary>
		public CollectionView ColorList
		{
			get
			{
				return this.colorList;
			}
		}

		private CollectionView colorList2;

		public CollectionView ColorList2
		{
			get
			{
				return this.colorList2;
			}
		}
		public string UpColor { get; set; }

		public string DownColor { get; set; }

		/// <summary>
		/// Linear fold-change threshold. Update takes its log2, so the default 2 gives cut-offs of
		/// +1 and -1.
		/// </summary>
		public float FoldValue { get; set; } = 2.0f;

		private ZoomEntry zoom;

		public ZoomEntry Zoom
		{
			get
			{
				return this.zoom;
			}

			// Recomputes ScaleValue as the enum's integer value times 0.01, so an underlying value
			// of 80 gives 0.8. Only ScaleValue raises a change notification.
			set
			{
				this.zoom = value;
				this.ScaleValue = 0.01f * (int)this.zoom;

			}
		}

		private float scaleValue = 1.0f;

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

		private string title = "Sample / Control";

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

		private string xAxisName = "Control";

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
		/// The four axis limits start at zero. Update overwrites all four together and gives X and
		/// Y the same range.
		/// </summary>
		private float xMinimum = 0f;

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

		private float xMaximum = 0f;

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

		private string yAxisName = "Sample";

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

		private float yMinimum = 0f;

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
		private float yMaximum = 0f;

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
		/// Each Update assigns new collections to the three point sets and three lines rather than
		/// clearing them, so it raises notifications for these property names explicitly at its
		/// end.
		/// </summary>
		public ObservableCollection<ScatterModel> UpPoints { get; set; }

		public ObservableCollection<ScatterModel> DnPoints { get; set; }

		public ObservableCollection<ScatterModel> DataPoints { get; set; }

		public ObservableCollection<LineModel> DataLine1 { get; set; }

		public ObservableCollection<LineModel> DataLine2 { get; set; }

		public ObservableCollection<LineModel> DataLine3 { get; set; }

		private int Count = 0;

		public string GeneSelectList { get; set; }

		/// <summary>
		/// Item type of CompareEntries. ToString returns the name, so a list control shows it as
		/// text.
		/// </summary>
		public class CompareEntry
		{
			public string Name { get; set; }

			public CompareEntry(string name)
			{
				this.Name = name;
			}

			public override string ToString()
			{
				return this.Name;
			}
		}

		public List<string> datas = null;

		/// <summary>
		/// Gathers the current report's comparison keys and the two colour lists. Any exception
		/// inside the try is swallowed and leaves those views null, and Zoom is set afterwards
		/// either way.
		/// </summary>
		public ScatterPlotViewModel()
		{
			try
			{
				var rep = Globals.ExDEGAAddIn.CurrentReport;
				IList<CompareEntry> comEntries = new List<CompareEntry>();
				IList<string> uplist = new List<string>();
				IList<string> dnlist = new List<string>();

				foreach (string compare in rep.Compares)
				{
					comEntries.Add(new CompareEntry(compare));
				}

				uplist.Add("Red");
				uplist.Add("Green");
				uplist.Add("Blue");
				dnlist.Add("Green");
				dnlist.Add("Red");
				dnlist.Add("Blue");

				this.compareEntries = new CollectionView(comEntries);
				this.colorList = new CollectionView(uplist);
				this.colorList2 = new CollectionView(dnlist);
			}
			catch (Exception)
			{

			}

			this.Zoom = ZoomEntry.ZOOM80;
		}

		#region internalMethod
		/// <summary>
		/// Stores both colour names, then rebuilds every series through Update.
		/// </summary>
		internal void ColorChange(string upColor, string dnColor)
		{
			this.UpColor = upColor;
			this.DownColor = dnColor;

			this.Update();
		}
		#endregion internalMethod

		/// <summary>
		/// Reads the current report's table, so SelectedValue must already name a comparison.
		/// </summary>
		public void Update()
		{
			var report = Globals.ExDEGAAddIn.CurrentReport;
			var table = report.GetDataTable();

			string selectedCompareKey = SelectedValue;

			string controlName = report.GetControlName(selectedCompareKey);
			string externalName = report.GetExternalName(selectedCompareKey);

			// A fold value of 2 gives ulog2 = 1 and dlog2 = -1, and a value of 4 gives 2 and -2.
			// The same two numbers serve as the point cut-offs and as the line offsets.
			float ulog2 = (float)Math.Log(FoldValue, 2.0);
			float dlog2 = (-1) * (float)Math.Log(FoldValue, 2.0);

			string expression = "";

			string control_header = report.GetHeaderName(controlName, BaseReport_meta.HEADERTYPE.Taxonomy);
			string sample_header = report.GetHeaderName(externalName, BaseReport_meta.HEADERTYPE.Taxonomy);

			this.Title = externalName + " / " + controlName;
			this.XAxisName = controlName;
			this.YAxisName = externalName;

			// One value per table row. Max and Min below need at least one row.
			List<double> dataX = table.AsEnumerable().Select(r => r.Field<double>(control_header)).ToList();
			List<double> dataY = table.AsEnumerable().Select(r => r.Field<double>(sample_header)).ToList();

			var maxX = dataX.Max();
			var maxY = dataY.Max();

			float max = 0;
			// Both axes share one range, the rounded larger maximum plus one: maxX 12.3 and maxY
			// 14.6 give 15 + 1 = 16. Math.Round rounds halves to the even number, so 12.5 becomes
			// 12.
			this.YMaximum = max = (float)Math.Round(Math.Max(maxX, maxY)) + 1;
			this.XMaximum = max;

			var minX = dataX.Min();
			var minY = dataY.Min();

			// max is reused to hold the minimum, the rounded smaller minimum minus one: 0.4 and
			// 1.2 give 0 - 1 = -1.
			this.YMinimum = max = (float)Math.Round(Math.Min(minX, minY)) - 1;
			this.XMinimum = max;

			// Because both axes have equal ranges, this line runs corner to corner along y = x,
			// where sample equals control.
			this.DataLine1 = new ObservableCollection<LineModel>();
			this.DataLine1.Add(new LineModel() { X = this.xMinimum, Y = this.YMinimum });
			this.DataLine1.Add(new LineModel() { X = this.XMaximum, Y = this.YMaximum });

			// The y = x line shifted up by ulog2 here and down by the size of dlog2 in DataLine3,
			// marking the fold-change cut-offs.
			this.DataLine2 = new ObservableCollection<LineModel>();
			this.DataLine2.Add(new LineModel() { X = this.xMinimum, Y = this.YMinimum + ulog2 });
			this.DataLine2.Add(new LineModel() { X = this.XMaximum, Y = this.YMaximum + ulog2 });

			this.DataLine3 = new ObservableCollection<LineModel>();
			this.DataLine3.Add(new LineModel() { X = this.xMinimum, Y = this.YMinimum + dlog2 });
			this.DataLine3.Add(new LineModel() { X = this.XMaximum, Y = this.YMaximum + dlog2 });

			#region List updata
			// Invariant culture keeps the decimal point a dot in the filter text parsed by
			// DataTable.Select, whatever the user's locale.
			expression += "([" + selectedCompareKey + "_FC_Log2] > " + ulog2.ToString(CultureInfo.InvariantCulture) + ")";

			// Up points are rows whose fold-change column is strictly above ulog2.
			DataRow[] dataRows = table.Select(expression);

			var upcontrolX = dataRows.AsEnumerable().Select(r => r.Field<double>(control_header)).ToList();
			var upsampleY = dataRows.AsEnumerable().Select(r => r.Field<double>(sample_header)).ToList();


			this.UpPoints = new ObservableCollection<ScatterModel>();
			for (int i = 0; i < upcontrolX.Count; i++)
			{
				this.UpPoints.Add(new ScatterModel() { XValue = upcontrolX[i], YValue = upsampleY[i] });
			}

			// Down points are rows strictly below dlog2.
			expression = "([" + selectedCompareKey + "_FC_Log2] < " + dlog2.ToString(CultureInfo.InvariantCulture) + ")";

			dataRows = table.Select(expression);

			var dncontrolX = dataRows.AsEnumerable().Select(r => r.Field<double>(control_header)).ToList();
			var dnSampleY = dataRows.AsEnumerable().Select(r => r.Field<double>(sample_header)).ToList();


			this.DnPoints = new ObservableCollection<ScatterModel>();
			for (int i = 0; i < dncontrolX.Count; i++)
			{
				this.DnPoints.Add(new ScatterModel() { XValue = dncontrolX[i], YValue = dnSampleY[i] });
			}

			// Rows between the cut-offs with both ends included, so with FoldValue 2 a row at
			// exactly 1 lands here. Together the three filters put each row that has a fold value
			// into exactly one set.
			expression = "([" + selectedCompareKey + "_FC_Log2] <= " + ulog2.ToString(CultureInfo.InvariantCulture) + ")AND([" + selectedCompareKey + "_FC_Log2] >= " + dlog2.ToString(CultureInfo.InvariantCulture) + ")";

			dataRows = table.Select(expression);

			var controlX = dataRows.AsEnumerable().Select(r => r.Field<double>(control_header)).ToList();
			var sampleY = dataRows.AsEnumerable().Select(r => r.Field<double>(sample_header)).ToList();


			this.DataPoints = new ObservableCollection<ScatterModel>();
			for (int i = 0; i < controlX.Count; i++)
			{
				this.DataPoints.Add(new ScatterModel() { XValue = controlX[i], YValue = sampleY[i] });
			}
			#endregion

			this.RaisePropertyChanged("UpPoints");
			this.RaisePropertyChanged("DnPoints");
			this.RaisePropertyChanged("DataPoints");
			this.RaisePropertyChanged("DataLine1");
			this.RaisePropertyChanged("DataLine2");
			this.RaisePropertyChanged("DataLine3");
			// Set last, after all the notifications, to mark the chart data as rebuilt.
			this.IsUpdated = true;
		}

		private void DataAction(List<string> obj)
		{
			this.datas = obj;
		}

		/// <summary>
		/// Takes the clicked ScatterModel from the selected segment's item list at the selected
		/// index. It then finds the table row by exact coordinate match and adds a label box for
		/// it.
		/// </summary>
		public void SelectedSegment(object sender, ChartSelectionChangedEventArgs e)
		{

			SfChart chart = sender as SfChart;

			var segmentItems = e.SelectedSegment.Item as List<object>;
			var point = segmentItems[e.SelectedIndex] as ScatterModel;

			var report = Globals.ExDEGAAddIn.CurrentReport;
			var table = report.GetDataTable();

			string selectedCompareKey = SelectedValue;

			string controlName = report.GetControlName(selectedCompareKey);
			string externalName = report.GetExternalName(selectedCompareKey);

			// The columns Update draws the points from; the point's doubles are compared as they
			// are, so the clicked point always finds its row.
			string control_header = report.GetHeaderName(controlName, BaseReport_meta.HEADERTYPE.Taxonomy);
			string sample_header = report.GetHeaderName(externalName, BaseReport_meta.HEADERTYPE.Taxonomy);

			// Only the first matching row is used for the label, so when several rows share both
			// coordinates the box shows the first one's name.
			DataRow[] dataRows = table.AsEnumerable().Where(r => r.Field<double>(control_header) == point.XValue && r.Field<double>(sample_header) == point.YValue).ToArray();


			LineRectangleAnnotation rectangle = new LineRectangleAnnotation();
			rectangle.CoordinateUnit = CoordinateUnit.Axis;
			rectangle.ContentTemplate = chart.Resources["contentTemplate"] as DataTemplate;
			rectangle.HorizontalTextAlignment = HorizontalAlignment.Center;
			rectangle.VerticalTextAlignment = VerticalAlignment.Center;
			rectangle.VerticalAlignment = VerticalAlignment.Center;
			rectangle.HorizontalAlignment = HorizontalAlignment.Center;
			rectangle.CanDrag = true;
			rectangle.Stroke = null;
			rectangle.Fill = null;

			// Pixel positions 80 px right of and 20 px below axis value 0, turned back into axis
			// values. On linear axes, x2Value is the axis width of 80 px and y2Value is the
			// negative axis height of 20 px.
			double x = chart.ValueToPoint(chart.PrimaryAxis, 0) + 80;
			double y = chart.ValueToPoint(chart.SecondaryAxis, 0) + 20;

			double x2Value = chart.PointToValue(chart.PrimaryAxis, new Point(x, 0));
			double y2Value = chart.PointToValue(chart.SecondaryAxis, new Point(0, y));

			double y3 = chart.ValueToPoint(chart.SecondaryAxis, 0) + 20;
			double y3value = chart.PointToValue(chart.SecondaryAxis, new Point(0, y3));

			// Falls back to the primary key when the gene symbol is empty or DBNull.
			string text = dataRows[0][report.GetGeneSymbol()] as string;
			if (string.IsNullOrEmpty(text))
			{
				text = (string)dataRows[0][report.PrimaryKey];
			}
			rectangle.Text = text;
			rectangle.X1 = point.XValue;
			// y3value is negative, so Y1 lies about 20 px above the point and Y2 = Y1 + y2Value
			// returns to the point's Y. The box therefore spans 80 px right of the point and 20 px
			// up from it.
			rectangle.Y1 = point.YValue - y3value;
			rectangle.X2 = (double)rectangle.X1 + x2Value;
			rectangle.Y2 = (double)rectangle.Y1 + y2Value;

			// Passes the point's own coordinates to AddLine.
			rectangle.AddLine(chart, point.XValue, point.YValue);

			// Annotations are only ever added here, so each selection adds another box.
			chart.Annotations.Add(rectangle);
		}

		/// <summary>
		/// Returns 1 when at least one row's primary key equals id, and 0 otherwise.
		/// </summary>
		public int Selected2(SfChart sfChart, string id)
		{
			var report = Globals.ExDEGAAddIn.CurrentReport;
			var table = report.GetDataTable();

			// Doubling single quotes keeps id inside the quoted DataTable.Select literal. A null
			// id is searched as the empty string.
			string expression = "([" + report.PrimaryKey + "] = '" + (id ?? string.Empty).Replace("'", "''") + "')";

			DataRow[] dataRows = table.Select(expression);
			if (dataRows.Length == 0)
			{
				return 0;
			}
			else
			{
				return 1;
			}
		}
		/// <summary>
		/// Uses the same lookup as Selected2. When the key is found, it places the same kind of box
		/// as SelectedSegment at the first matching row's control and sample coordinates.
		/// </summary>
		public void Selected(SfChart sfChart, string id)
		{
			var report = Globals.ExDEGAAddIn.CurrentReport;
			var table = report.GetDataTable();

			string expression = "([" + report.PrimaryKey + "] = '" + (id ?? string.Empty).Replace("'", "''") + "')";

			DataRow[] dataRows = table.Select(expression);
			if (dataRows.Length != 0)
			{
				string selectedCompareKey = SelectedValue;

				string controlName = report.GetControlName(selectedCompareKey);
				string externalName = report.GetExternalName(selectedCompareKey);

				string control_header = report.GetHeaderName(controlName, BaseReport_meta.HEADERTYPE.Taxonomy);
				string sample_header = report.GetHeaderName(externalName, BaseReport_meta.HEADERTYPE.Taxonomy);

				// The direct casts expect these columns to hold double values.
				double dataX = (double)dataRows[0][control_header];
				double dataY = (double)dataRows[0][sample_header];

				LineRectangleAnnotation rectangle = new LineRectangleAnnotation();
				rectangle.CoordinateUnit = CoordinateUnit.Axis;
				rectangle.ContentTemplate = sfChart.Resources["contentTemplate"] as DataTemplate;
				rectangle.HorizontalTextAlignment = HorizontalAlignment.Center;
				rectangle.VerticalTextAlignment = VerticalAlignment.Center;
				rectangle.VerticalAlignment = VerticalAlignment.Center;
				rectangle.HorizontalAlignment = HorizontalAlignment.Center;
				rectangle.CanDrag = true;
				rectangle.Stroke = null;
				rectangle.Fill = null;

				double x = sfChart.ValueToPoint(sfChart.PrimaryAxis, 0) + 80;
				double y = sfChart.ValueToPoint(sfChart.SecondaryAxis, 0) + 20;

				double x2Value = sfChart.PointToValue(sfChart.PrimaryAxis, new Point(x, 0));
				double y2Value = sfChart.PointToValue(sfChart.SecondaryAxis, new Point(0, y));

				double y3 = sfChart.ValueToPoint(sfChart.SecondaryAxis, 0) + 20;
				double y3value = sfChart.PointToValue(sfChart.SecondaryAxis, new Point(0, y3));

				string text = dataRows[0][report.GetGeneSymbol()] as string;
				if (string.IsNullOrEmpty(text))
				{
					text = (string)dataRows[0][report.PrimaryKey];
				}
				rectangle.Text = text;
				rectangle.X1 = dataX;
				rectangle.Y1 = dataY - y3value;
				rectangle.X2 = (double)rectangle.X1 + x2Value;
				rectangle.Y2 = (double)rectangle.Y1 + y2Value;

				rectangle.AddLine(sfChart, dataX, dataY);

				sfChart.Annotations.Add(rectangle);
			}
		}
	}
}
