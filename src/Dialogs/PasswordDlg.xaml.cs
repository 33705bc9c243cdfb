/*
 * Shows a modal WPF password prompt. OK sets DialogResult to true, which closes the window, only
 * when the typed text equals a fixed string. Any other text shows an error box and leaves the
 * window open, so ShowDialog returns true only after a match.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace ExcelAddIn1.Dialogs
{
    /// <summary>
    /// PasswordDlg.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PasswordDlg : System.Windows.Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public PasswordDlg()
        {
            InitializeComponent();
            // Binds the window to itself, so XAML bindings resolve against this instance and its
            // OnPropertyChanged notifications.
            this.DataContext = this;
        }

        private void OnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (passwordBox.Password.Equals("PASSWORD_PLACEHOLDER"))
            {
                this.DialogResult = true;
            }
            else
            {
                System.Windows.MessageBox.Show("비밀번호가 틀렸습니다.", "lanvator");
            }
        }

        protected void OnPropertyChanged(string name)
        {
            // Copies the event to a local first, so a handler removed between the null check and
            // the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
