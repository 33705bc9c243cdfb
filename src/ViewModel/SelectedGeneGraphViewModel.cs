/*
 * Takes a pasted list of IDs, one per line, and keeps those the current report knows. It opens the
 * gene graph for them, or shows a message when the report lacks gene-graph support or no ID
 * remains.
 */
namespace ExcelAddIn1.ViewModel
{
	using System.Collections.Generic;
	using System.Windows;
	using Syncfusion.Windows.Shared;

	public class SelectedGeneGraphViewModel : NotificationObject
	{
		private string idContent;
		/// <summary>
		/// OpenGeneGraph fills this just before RemoveAll, so IsBlankOrUnknown can read it.
		/// </summary>
		static List<string> matchingGenes;
		public string IDText
		{
			get
			{
				return idContent;
			}

			set
			{
				idContent = value;
				RaisePropertyChanged(nameof(IDText));
			}
		}

		public void OpenGeneGraph()
		{
			var report = Globals.ExDEGAAddIn.CurrentReport;
			if (report == null) return;

			IReportGeneGraph geneGraphReport;

			if ((geneGraphReport = (report as IReportGeneGraph)) == null)
			{
				MessageBox.Show("이 레포트는 유전자 그래프가 지원되지 않습니다.", "ExDEGA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			string GeneList = this.IDText ?? string.Empty;

			// Use this method to extract the lines.
			GeneList = GeneList.Replace("\r", string.Empty);
			// Text "A", newline, "B", newline splits into A, B and an empty last entry, which the
			// filter below drops.
			List<string> IDs = new List<string>(GeneList.Split('\n'));

			matchingGenes = report.GetKeyData(false);

			IDs.RemoveAll(IsBlankOrUnknown);

			if (IDs.Count > 0)
			{
				Globals.ExDEGAAddIn.OpenGeneGraph(IDs);
			}
			else
			{
				MessageBox.Show(geneGraphReport.ErrorMessage, "ExDEGA", MessageBoxButton.OK, MessageBoxImage.Asterisk);

			}
		}

		private static bool IsBlankOrUnknown(string s)
		{
			// Matches exactly and case-sensitively against the report's key list. Whitespace-only
			// lines are dropped as well.
			return ((string.IsNullOrEmpty(s) || string.IsNullOrWhiteSpace(s)) || !matchingGenes.Contains(s));
		}
	}
}
