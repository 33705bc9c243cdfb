/*
 * Declares the enums and interfaces that the add-in's tools use to query reports and models, and
 * implements none of them. They cover metagenome column titles with default indices, GO and Venn
 * filtering of up- and down-regulated genes, gene graph data, report updating, group graph models,
 * and Venn region counts. Several namespaces at the end are declared empty.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace ExcelAddIn1
{
    /// <summary>
    /// Direction of a sample filter: both directions, up only or down only.
    /// </summary>
    public enum FeatureType { Both, Up, Dn }

    /// <summary>
    /// How several gene groups combine; the name is also the operator of a filter expression.
    /// </summary>
    public enum FilterType { AND, OR }

    /// <summary>
    /// Declares no members, so any type can implement it.
    /// </summary>
    public interface IReportInfo
    {
    }

    /// <summary>
    /// Column titles of a metagenome report and the default index of each.
    /// </summary>
    public interface IReportInfo_meta
    {
        /// <summary>
        /// Each *_Title_Values string is paired with a Default_*_Index; the interface does not fix
        /// how the string splits into titles.
        /// </summary>
        string Taxon_Title_Values { get; }
        int Default_Taxon_Index { get; }
        string FC_Title_Values { get; }
        int Default_FC_Index { get; }
        string RA_Title_Values { get; }
        int Default_RA_Index { get; }
        string CLR_Title_Values { get; }
        int Default_CLR_Index { get; }
        string eff_Title_Values { get; }
        int Default_eff_Index { get; }
        string Ancom_Title_Values { get; }
        int Default_Ancom_Index { get; }
        string GeneGraphTitle { get; }
    }

    public interface IReportController
    {
        /// <summary>
        /// The FeatureType argument selects both directions, up only, or down only.
        /// </summary>
        void Update(FeatureType featureType);
    }

    public interface IReportGOGraph
    {
        DataTable GetDataTable();
        List<string> QuickGos { get; }
        string PrimaryKey { get; }
        /// <summary>
        /// The go argument defaults to an empty string, so callers can leave it out. The expression
        /// methods return a string, while the *WithGeneSymbol methods return gene lists.
        /// </summary>
        string GetTotalExpression(string go = "");
        string GetUpExpression(string sample, float p1, float p2, float p3, string go);
        string GetDnExpression(string sample, float p1, float p2, float p3, string go);
        List<string> GetTotalWithGeneSymbol(string go);
        /// <summary>
        /// Options come as an untyped Hashtable, so the keys and value types are agreed between
        /// caller and implementer, not by this signature.
        /// </summary>
        List<string> GetUpWithGeneSymbol(string sample, string go, Hashtable options);
        List<string> GetDnWithGeneSymbol(string sample, string go, Hashtable options);
    }

    public interface IReportGeneGraph
    {
        List<string> Compares { get; }
        /// <summary>
        /// GeneGraphTool turns each key into a chart name and each value into that chart's Y-axis
        /// title; it fills data only under the keys Chart1 and Chart2.
        /// </summary>
        Dictionary<string, string> AxisYTitle { get; }
        string GetFoldchange(string key);
        string GetExpressionValue(string key);
        string ErrorMessage { get; }
    }

    public interface IReportVennController
    {
    }

    public interface IReportVennController_1
    {
        DataTable GetDataTable();
        string PrimaryKey { get; }
        /// <summary>
        /// Only the up filter takes ifGroup, so up and down calls are not interchangeable by
        /// argument list.
        /// </summary>
        string GetUpExpression(string sample, bool ifGroup, float upfv_log2, float normalizedRC, float pValue);
        string GetDnExpression(string sample, float dnfv_log2, float normalizedRC, float pValue);
    }

    public interface IReportVennController_2 : IReportVennController_1
    {
        /// <summary>
        /// Combines several GO terms into one expression, joined by the FilterType whose name
        /// serves as the operator.
        /// </summary>
        string GetGOFilterExpression(List<string> goList, FilterType type);
    }

    public interface IReportVennController_3
    {
        DataTable GetDataTable();
        /// <summary>
        /// The ids are combined by type; options may be omitted and then arrive as null.
        /// </summary>
        List<string> GetUp(string sample, bool ifGroup, List<string> ids, FilterType type, Hashtable options = null);
        List<string> GetDn(string sample, List<string> ids, FilterType type, Hashtable options = null);
    }

    public interface IReportUpdater
    {
        /// <summary>
        /// Both return bool: one reports whether an update is possible, the other whether the
        /// update succeeded.
        /// </summary>
        bool IsUpdateable();
        bool UpdateReport();
    }

    public interface IGroupGraphModel
    {
        void Make(IReportGOGraph reportGOGraph, string sampleName);
        /// <summary>
        /// Make takes the report and a sample name; Significants is exposed separately as an
        /// enumerable.
        /// </summary>
        IEnumerable<Models.Significant> Significants { get; }
    }

    /// <summary>
    /// Regions of a Venn diagram: "A" to "D" for one sample's own part, "AB", "ABC", ... for the
    /// overlaps, and "" for all regions together.
    /// </summary>
    public interface IVennDiagramModel
    {
        List<string> SampleNames { get; }
        int SampleCount { get; }
        /// <summary>
        /// Each count comes with a matching gene list below; region "" stands for the union of all
        /// regions.
        /// </summary>
        int GetUpCount(string region);
        int GetDnCount(string region);
        int GetContraCount(string region);
        List<string> GetAllGenes(string region);
        List<string> GetUpGenes(string region);
        List<string> GetDnGenes(string region);
        List<string> GetContraGenes(string region);
    }

    public interface IVennGraphController
    {
        void SetModel(IVennDiagramModel model);
        void FilterAllRegionGenes();
    }
}

namespace ExcelAddIn1.Wpf
{
}

namespace ExcelAddIn1.Entity
{
}

namespace ExcelAddIn1.Util
{
}

namespace ExcelAddIn1.Helpers
{
}

namespace ExcelAddIn1.Code.ExGenes
{
}
