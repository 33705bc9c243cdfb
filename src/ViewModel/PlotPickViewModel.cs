/*
 * Holds a gene list string and two commands that are set from outside. It raises no change
 * notifications.
 */
using Microsoft.Office.Interop.Excel;
using System.Windows.Input;

namespace ExcelAddIn1.ViewModel
{
    public class PlotPickViewModel
    {
        private ICommand addCommand;
        private ICommand deleteCommand;
        public string GeneList { get; set; }

        public ICommand AddCommand
        {
            get
            {
                return this.addCommand;
            }
            set
            {
                this.addCommand = value;
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return this.deleteCommand;
            }
            set
            {
                this.deleteCommand = value;
            }
        }
    }
}
