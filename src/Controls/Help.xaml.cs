using ExcelAddIn1.ViewModel;
using System.Windows.Controls;
using System.Windows;

namespace ExcelAddIn1.Controls
{
    /// <summary>
    /// Help.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Help : UserControl
    {
        
        /// <summary>
        /// This page has no logic beyond loading its XAML.
        /// </summary>
        public Help()
        {
            InitializeComponent();


        }
    }
}
