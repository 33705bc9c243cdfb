/*
 * Exposes whether the current report's analysis is one of the three Repeat types, for binding by a
 * graph menu.
 */
using System;
using Syncfusion.Windows.Shared;

namespace ExcelAddIn1.ViewModel
{
    public class GraphMenuViewModel : NotificationObject
    {
        public bool isReapeat;

        public bool IsReapeat
        {
            get
            {
                return isReapeat;
            }
            set
            {
                this.isReapeat = value;
                RaisePropertyChanged("IsReapeat");
            }
        }

        public GraphMenuViewModel()
        {
            // Any exception while reading the current report is swallowed, which leaves IsReapeat
            // false.
            try
            {
                ReportInfo r = Globals.ExDEGAAddIn.CurrentReport.Info;
                this.IsReapeat = r.AnalysisType == AnalysisType.Repeat || r.AnalysisType == AnalysisType.Repeat_One ||
                                 r.AnalysisType == AnalysisType.Repeat_Two;
            }
            catch (Exception)
            {

            }
        }
    }
}
