/*
 * Two bindable point types for charts, LineModel with X/Y and ScatterModel with XValue/YValue.
 * Every setter stores the value and raises PropertyChanged with the property's name, so a bound
 * series updates when a coordinate changes. The property names are the strings that chart bindings
 * must use.
 */
using Syncfusion.Windows.Shared;

namespace ExcelAddIn1.ViewModel
{
    public class LineModel : NotificationObject
    {
        private double x;
        private double y;
        public double X
        {
            get { return x; }
            set
            {
                x = value;
                RaisePropertyChanged("X");
            }
        }
        public double Y
        {
            get { return y; }
            set
            {
                y = value;
                RaisePropertyChanged("Y");
            }
        }
    }

    public class ScatterModel : NotificationObject
    {
        private double xValue;
        private double yValue;
        public double XValue
        {
            get { return xValue; }
            set
            {
                xValue = value;
                RaisePropertyChanged("XValue");
            }
        }
        public double YValue
        {
            get { return yValue; }
            set
            {
                yValue = value;
                RaisePropertyChanged("YValue");
            }
        }
    }
}
