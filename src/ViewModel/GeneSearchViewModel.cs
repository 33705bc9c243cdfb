/*
 * Finds worksheet cells whose text contains the search string and, if the user confirms, filters
 * the report to the genes on those rows. Search first applies the report's FilterAllData(true),
 * then walks Excel's Find/FindNext results across the used range and gathers row offsets. It
 * reports the count in a Yes/No dialog before asking the report for its key list and mapping each
 * offset to a gene. Cancel clears the search text and refreshes the report through
 * IReportController.
 */
using ExcelAddIn1;
using Microsoft.Office.Interop.Excel;
using Syncfusion.Windows.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace ExcelAddIn1.ViewModel
{
    public class GeneSearchViewModel : NotificationObject
    {
        private string search;
        public string KeySearch
        {
            get
            {
                return search;
            }
            set
            {
                this.search = value;
                this.RaisePropertyChanged("KeySearch");
            }
        }

        public void Search()
        {
            BaseReport_meta report = Globals.ExDEGAAddIn.CurrentReport;
            Range range = null;
            Range usedRange = null;
            if (String.IsNullOrEmpty(KeySearch))
            {
                MessageBox.Show("검색 정보를 넣어주세요.");
            }
            else
            {
                try
                {
                    // Screen updating stays off during the search; the finally block turns it back
                    // on even when an exception is thrown.
                    Globals.ExDEGAAddIn.Application.ScreenUpdating = false;
                    report.FilterAllData(true);
                    usedRange = report.Sheet.UsedRange;
                    // Find returns null when nothing matches, so the next call throws and the
                    // catch block shows the no-match message.
                    range = usedRange.Find(KeySearch, Type.Missing, Type.Missing, XlLookAt.xlPart);
                    List<int> ks = new List<int>();
                    string first = range.get_Address(Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing);
                    do
                    {
                        // Rows 1 and 2 are skipped, and a row holding several hits is counted
                        // once. A hit on row 5 stores 3.
                        if (range.Row > 2 && !ks.Contains(range.Row - 2))
                        {
                            ks.Add(range.Row - 2);
                        }
                        // Each hit is released once the next one is found.
                        Range next = usedRange.FindNext(range);
                        Marshal.ReleaseComObject(range);
                        range = next;
                    }
                    while (range.get_Address(Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing) != first);
                    MessageBoxResult mbr = MessageBox.Show("Match Count: " + ks.Count, "찾기 결과", MessageBoxButton.YesNo);
                    if (mbr == MessageBoxResult.Yes)
                    {
                        List<string> keyList = report.GetKeyData(false);
                        List<string> genes = new List<string>();
                        foreach (int k in ks)
                        {
                            // Offset k maps to keyList[k - 1], so worksheet row 3 corresponds to
                            // the first key.
                            genes.Add(keyList[k - 1]);
                        }
                        report.FilterWithKey(genes.ToArray(), true);
                    }
                    else
                        ks.Clear();
                }
                catch (Exception)
                {
                    MessageBox.Show("매치되는 데이터가 없습니다.");
                }
                finally
                {
                    Globals.ExDEGAAddIn.Application.ScreenUpdating = true;
                    if (range != null)
                        Marshal.ReleaseComObject(range);
                    if (usedRange != null)
                        Marshal.ReleaseComObject(usedRange);
                }
            }
        }

        public void Cancel()
        {
            this.KeySearch = String.Empty;
            IReportController controller = Globals.ExDEGAAddIn.CurrentReport as IReportController;
            controller.Update(FeatureType.Both);
        }
    }
}
