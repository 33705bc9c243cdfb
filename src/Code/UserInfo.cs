/*
 * Holds one user's filter settings: three numeric thresholds with defaults, lists of chosen
 * samples, ids and taxa, and references to two filter view models.
 */
using ExcelAddIn1.ViewModel;
using System.Collections.Generic;

namespace ExcelAddIn1.Code
{
    public class UserInfo
    {
        /// <summary>
        /// These view model references are not set here and stay null until other code assigns
        /// them.
        /// </summary>
        public DataFilterViewModel DataFilterViewModel;
        public DataFiltersViewModel DataFiltersViewModel;

        public float FoldValue = 2;
        public float ReadValue = 0.001f;
        public float PValue = 1;


        public List<string> FilterSamples = new List<string>();

        public List<string> FindIDS = new List<string>();

        public List<string> FindTaxon = new List<string>();

        private List<string> compares;

        private List<string> samples;
 


        public UserInfo()
        {
            samples = new List<string>();

            compares = new List<string>();

            BaseReport_meta currentReport = Globals.ExDEGAAddIn.CurrentReport;
        }



        private void PopulateCompares()
        {
        }

        private void PopulateSamples()
        {
        }


    }
}
