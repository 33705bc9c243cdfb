/*
 * Shows a DataTable as a 100% stacked column chart in a WinForms window. The first column supplies
 * one series name per row, and each later column becomes an X category whose stacked segments are
 * that column's values. The constructor checks the headers and stores the table. The Load handler,
 * wired by InitializeComponent, reverses the rows and then builds the series one column at a time.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;


namespace ExcelAddIn1.ViewModel
{
    public class BarProto : Form
    {
        public Chart chart1;
        private List<string> list = new List<string>();
        private DataTable data = null;
        private IContainer components = null;

        /// <summary>
        /// Returns a new table with the same schema and the rows in reverse order. Clone copies the
        /// columns but no rows, so ImportRow fills the copy. For example, rows A, B, C come back as
        /// C, B, A.
        /// </summary>
        public DataTable ReverseRowsInDataTable(DataTable inputTable)
        {
            DataTable outputTable = inputTable.Clone();

            // Loop through all the rows in descending order and import 
            // rows into the output DataTable.
            for (int i = inputTable.Rows.Count - 1; i >= 0; i--)
            {
                outputTable.ImportRow(inputTable.Rows[i]);
            }

            return outputTable;
        }

        /// <summary>
        /// A table that has an "ASV" column is refused and the form closes as soon as it is shown;
        /// otherwise every column name is kept as an X category.
        /// </summary>
        public BarProto(DataTable dt)
        {
            var arrHeaders = dt.Columns.Cast<DataColumn>().Select(dc => dc.ColumnName).ToArray();
            if (!arrHeaders.Contains("ASV"))
            {
                foreach (string i in arrHeaders)
                {
                    list.Add(i);
                }

                data = dt;
                // Only this branch creates chart1 and wires the Load handler that draws the chart,
                // so a refused table gets neither.
                InitializeComponent();
            }
            else
            {
                MessageBox.Show("Taxon Sheet를 선택해주세요.");
                this.Load += (sender, e) => this.Close();

            }
                
        }

        private void BarProto_Load(object sender, EventArgs e)
        {
            List<string> listCellLine = new List<string>();
            int DrawTime = 0;
            // Reversing the rows reverses the order in which the series are added, and so their
            // stacking order within each column.
            data = ReverseRowsInDataTable(data);
            // DrawTime counts the columns seen so far. Column 0 names the series, column 1 creates
            // them with their first point, and later columns only append points. With headers
            // Taxon, S1, S2 and rows x and y, series x and y each get one point at S1 and one at
            // S2.
            foreach (string i in list)
            {
                if (DrawTime == 0)
                {
                    foreach (DataRow row in data.Rows)
                    {
                        listCellLine.Add(row[i].ToString());
                    }
                }
                if (DrawTime == 1)
                {
                    int j = 0;
                    foreach (DataRow row in data.Rows)
                    {
                        // The j-th row's first-column value names its series, so the rows and
                        // listCellLine stay matched by index.
                        chart1.Series.Add(listCellLine[j]);
                        chart1.Series[listCellLine[j]].ChartType = SeriesChartType.StackedColumn100;
                        // The cell text is parsed as an integer to give the Y value.
                        chart1.Series[listCellLine[j]].Points.AddXY(i, Convert.ToInt32(row[i].ToString()));
                        // Each stacked segment is labelled with its share of the column total,
                        // rounded to a whole percent.
                        chart1.Series[listCellLine[j]].Label = "#PERCENT{P0}";
                        j++;
                    }
                }
                if (DrawTime > 1)
                {
                    int j = 0;
                    foreach (DataRow row in data.Rows)
                    {
                        chart1.Series[listCellLine[j]].Points.AddXY(i, Convert.ToInt32(row[i].ToString()));
                        j++;
                    }
                }

                DrawTime++;

                // An interval of 1 shows every column name as an X label instead of letting the
                // axis skip some.
                chart1.ChartAreas["ChartArea1"].AxisX.LabelStyle.Interval = 1;

                // 그래프의 비율을 최신화한다
                chart1.ChartAreas[0].RecalculateAxesScale();



            }
        }

        private void chart1_Click(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The chart area is named "ChartArea1", the name Load uses to look it up. Grid lines are
        /// switched off after EndInit.
        /// </summary>
        private void InitializeComponent()
        {
            ChartArea chartArea1 = new ChartArea();
            Legend legend1 = new Legend();
            this.chart1 = new Chart();
            ((ISupportInitialize)(this.chart1)).BeginInit();
            this.SuspendLayout();
            // 
            // chart1
            // 
            chartArea1.Name = "ChartArea1";
            this.chart1.ChartAreas.Add(chartArea1);
            this.chart1.Dock = DockStyle.Fill;
            legend1.Name = "Legend1";
            this.chart1.Legends.Add(legend1);
            this.chart1.Location = new Point(0, 0);
            this.chart1.Name = "chart1";
            this.chart1.Size = new Size(1108, 661);
            this.chart1.TabIndex = 0;
            this.chart1.Text = "chart1";
            this.chart1.Click += new EventHandler(this.chart1_Click);
            // 
            // BarProto
            // 
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1108, 661);
            this.Controls.Add(this.chart1);
            this.Name = "BarProto";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = " ";
            this.Load += new EventHandler(this.BarProto_Load);
            ((ISupportInitialize)(this.chart1)).EndInit();
            this.ResumeLayout(false);
            chartArea1.AxisX.MajorGrid.Enabled = false;
            chartArea1.AxisY.MajorGrid.Enabled = false;
        }

    }
}
