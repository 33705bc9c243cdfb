/*
 * Builds a window of stacked charts from a gene graph model. SetModel throws away the previous
 * charts and makes one chart per AxisYTitle entry, named by that entry's key. It then fills only
 * the charts keyed Chart1 and Chart2, with one series per gene symbol. The key passed in at
 * construction names the form and is handed back to the add-in through ClosedTool when the window
 * closes.
 */
using ExcelAddIn1.Code;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace ExcelAddIn1.Dialogs
{
    /// <summary>
    /// Plots the genes of a gene graph model: "Chart1" the expression value of each sample,
    /// "Chart2" the fold change of each comparison, one series per gene. Like the Venn window it
    /// tells the add-in when it closes.
    /// </summary>
    public class GeneGraphTool : Form
    {
        /// <summary>
        /// Used twice: as the form's Name and as the argument to ClosedTool, so the add-in sees the
        /// same key it opened the window with.
        /// </summary>
        private readonly string key;
        private readonly TableLayoutPanel layout = new TableLayoutPanel();
        private readonly Dictionary<string, Chart> charts = new Dictionary<string, Chart>();

        public GeneGraphTool(string key)
        {
            this.key = key;
            this.Name = key;
            this.Text = "Gene Graph";
            this.ClientSize = new System.Drawing.Size(900, 600);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.layout.Dock = DockStyle.Fill;
            this.Controls.Add(this.layout);
            this.FormClosed += OnFormClosed;
        }

        /// <summary>
        /// This is a read-only view of the live dictionary, so it shows the charts of the latest
        /// SetModel call; charts under keys other than Chart1 and Chart2 stay empty.
        /// </summary>
        public IReadOnlyDictionary<string, Chart> Charts
        {
            get { return charts; }
        }

        public void SetModel(BaseGeneGraphModel model)
        {
            layout.Controls.Clear();
            charts.Clear();
            layout.RowCount = model.AxisYTitle.Count;
            foreach (KeyValuePair<string, string> title in model.AxisYTitle)
            {
                Chart chart = new Chart() { Name = title.Key, Dock = DockStyle.Fill };
                ChartArea area = new ChartArea(title.Key);
                area.AxisY.Title = title.Value;
                chart.ChartAreas.Add(area);
                chart.Legends.Add(new Legend(title.Key));
                charts.Add(title.Key, chart);
                layout.Controls.Add(chart);
            }

            // geneSymbols, expressionInfos and foldchangeInfos are read as parallel lists, one
            // entry per gene at the same index i.
            for (int i = 0; i < model.geneSymbols.Count; i++)
            {
                if (charts.ContainsKey("Chart1"))
                {
                    Series series = charts["Chart1"].Series.Add(model.geneSymbols[i]);
                    series.ChartType = SeriesChartType.Line;
                    // Each entry is comma-separated "label|value" text, with the value parsed in
                    // invariant culture (dot decimals). For example, "S1|2.5,S2|3" gives points
                    // (S1, 2.5) and (S2, 3); empty items between commas are dropped.
                    foreach (string item in model.expressionInfos[i].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] pair = item.Split('|');
                        series.Points.AddXY(pair[0], double.Parse(pair[1], CultureInfo.InvariantCulture));
                    }
                }
                if (charts.ContainsKey("Chart2"))
                {
                    Series series = charts["Chart2"].Series.Add(model.geneSymbols[i]);
                    series.ChartType = SeriesChartType.Column;
                    // The fold changes are matched to model.Samples by position, so each value
                    // needs a sample at the same index. For example, "1.2,-0.5" with Samples [A,
                    // B] gives columns A=1.2 and B=-0.5.
                    string[] values = model.foldchangeInfos[i].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < values.Length; j++)
                    {
                        series.Points.AddXY(model.Samples[j], double.Parse(values[j], CultureInfo.InvariantCulture));
                    }
                }
            }
        }

        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            Globals.ExDEGAAddIn.ClosedTool(key);
        }
    }
}
