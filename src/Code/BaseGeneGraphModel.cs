/*
 * Gathers per-gene values for a graph from a report that must also implement IReportGeneGraph;
 * otherwise the as-cast leaves controller null and each controller call throws
 * NullReferenceException. AddGene turns an id into a symbol through the report and appends symbol,
 * expression value and fold change at the same index of the three lists.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using ToolsT = Microsoft.Office.Tools.Excel;

namespace ExcelAddIn1.Code
{
    public class BaseGeneGraphModel
    {
        public List<string> geneSymbols = new List<string>();
        public List<string> foldchangeInfos = new List<string>();
        public List<string> expressionInfos = new List<string>();

        public BaseReport_meta ReportData { private set; get; }
        
        public BaseGeneGraphModel(BaseReport_meta reportSheet)
        {
            ReportData = reportSheet;
            controller = reportSheet as IReportGeneGraph;
        }

   

        private IReportGeneGraph controller;

        public Dictionary<string, string> AxisYTitle
        {
            get
            {
                return controller.AxisYTitle;
            }
        }

        public void AddGene(string geneId)
        {
            string geneSymbol = ReportData.GetGeneSymbolWithID(geneId);
            // Duplicates are judged by symbol, not id, so a second id that maps to an existing
            // symbol adds nothing to any list.
            if (!geneSymbols.Contains(geneSymbol))
            {


                geneSymbols.Add(geneSymbol);

                expressionInfos.Add(controller.GetExpressionValue(geneId));

                foldchangeInfos.Add(controller.GetFoldchange(geneId));
            }
            
        }

        public List<string> Samples { get { return controller.Compares; } }

    }
}
