/*
 * Window that starts report processing or updates the add-in, and it is its own binding source
 * through INotifyPropertyChanged. The start button runs Globals.ExDEGAAddIn.OnExDEGAStart on a
 * BackgroundWorker and closes the dialog with DialogResult true on success. The update button
 * downloads version.info and a zip into a per-user folder, extracts it, runs setup.exe, waits for
 * installers to finish, then offers to quit the host application. Holding the right mouse button
 * for five seconds opens a password prompt that leads to the same update path for a test build.
 * The field testVersionUpdate is set before each worker starts and is read by the worker. The
 * field directoryPath is set inside OnExDEGAUpdate, and every file helper depends on it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Diagnostics;

namespace ExcelAddIn1.Control
{
    /// <summary>
    /// ExDEGADlg.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ExDEGADlg : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// One-shot timer behind the right-button hold. It is created in the constructor and armed
        /// and disarmed by the mouse handlers.
        /// </summary>
        private System.Timers.Timer hiddenTimer;
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if(handler != null)
            {
                // The handler is copied to a local first, so a subscriber removed between the null
                // check and the call cannot cause a null invocation.
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private bool isStartEnabled;
        private bool isUpdateEnabled;
        private string version;
        private string desc;
        private string directoryPath;
        /// <summary>
        /// Chooses the "-T" test zip in SetupFileDownload and the completion rule in RunSetupFile.
        /// Each trigger must assign it before starting the worker.
        /// </summary>
        private bool testVersionUpdate = false;

        public ExDEGADlg()
        {            
            InitializeComponent();

            // Bindings in the XAML resolve against this window's own properties, so each setter
            // below raises PropertyChanged to refresh them.
            this.DataContext = this; // ! 바인딩 방법 !

            try
            {
                // 변수 초기화 ==========
                Version = "Version " + Globals.ExDEGAAddIn.Version;
                Info1 = "이 엑셀 파일은 한빛랩 레포트 입니다." + "\n" + "ExMEGA를 사용 할 수 있습니다.";
                
                IsStartEnabled = true;
                // The update button's enabled state comes from ExDEGAUpdater.UpdateCheck, which is
                // given the running add-in version.
                IsUpdateEnabled = ExDEGAUpdater.UpdateCheck(Globals.ExDEGAAddIn.Version);

                // 테스트 버전 설치
                hiddenTimer = new System.Timers.Timer();
                // The timer is disabled with AutoReset false. It fires once, only if the right
                // button stays pressed for the full 5000 ms, because releasing the button disables
                // it first.
                hiddenTimer.Interval = 5000;
                hiddenTimer.Enabled = false;
                hiddenTimer.Elapsed += new System.Timers.ElapsedEventHandler(loopTimerEvent);
                hiddenTimer.AutoReset = false;

            }
            catch(Exception e)
            {
                MessageBox.Show(e.ToString(), "ExMEGA");
            }
        }

        private void loopTimerEvent(object sender, System.Timers.ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the dialogs and
            // property changes are marshalled to the UI thread.
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    Dialogs.PasswordDlg pwDlg = new Dialogs.PasswordDlg();
                    pwDlg.Owner = this;
                    if (pwDlg.ShowDialog() == true)
                    {
                        MessageBoxResult boxResult = MessageBox.Show(this, "테스트 버전(" + ExDEGAUpdater.New + "-T)을 설치를 진행합니다.", "ExMEGA",
                            MessageBoxButton.YesNo);
                        if (boxResult == MessageBoxResult.Yes)
                        {
                            // Set before RunWorkerAsync so the worker downloads the "-T" zip and
                            // treats the install as complete regardless of the version comparison.
                            testVersionUpdate = true;
                            BackgroundWorker bgWorker = new BackgroundWorker();
                            bgWorker.DoWork += OnExDEGAUpdate;
                            bgWorker.RunWorkerAsync();
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            });
        }

        /*
         *        Properties
         */

        public bool IsStartEnabled
        {
            get { return isStartEnabled; }
            set { isStartEnabled = value; OnPropertyChanged("IsStartEnabled"); }
        }

        public bool IsUpdateEnabled
        {
            get { return isUpdateEnabled; }
            set { isUpdateEnabled = value; OnPropertyChanged("IsUpdateEnabled"); }
        }

        public string Version
        {
            get { return version; }
            set { version = value; OnPropertyChanged("Version"); }
        }

        /// <summary>
        /// Auto-property without change notification. It is only assigned in the constructor.
        /// </summary>
        public string Info1 { get; set; }

        public string Description
        {
            get { return desc; }
            set { desc = value; OnPropertyChanged("Description"); }
        }

        /*
         *          Events
         */
        private void OnStart_Click(object sender, RoutedEventArgs e)
        {
            // Both buttons are disabled so a running start or update cannot be triggered again. On
            // failure only Start is re-enabled.
            IsStartEnabled = false;
            IsUpdateEnabled = false;

            BackgroundWorker bgWorker = new BackgroundWorker();
            bgWorker.DoWork += OnExDEGAStart;
            bgWorker.RunWorkerAsync();
        }

        private void OnExDEGAStart(object sender, DoWorkEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                // IsLUVCheck decides which of two status texts is shown while the work runs.
                if (Globals.ExDEGAAddIn.OpenReportInfo.IsLUVCheck())
                {
                    Description = "레포트 데이터 읽는 중...";
                }
                else
                {
                    Description = "레포트 데이터 업데이트 중...";
                }
            });

            try
            {
                // Runs on the worker thread outside Dispatcher.Invoke, so the UI thread is not
                // blocked during the call.
                Globals.ExDEGAAddIn.OnExDEGAStart();
            }
            catch (Exception ex)
            {
                this.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(this, ex.ToString(), "ExMEGA");
                    IsStartEnabled = true;
                });
                return;
            }

            this.Dispatcher.Invoke(() =>
            {
                // Setting DialogResult only works when the window was shown with ShowDialog;
                // otherwise WPF throws InvalidOperationException.
                DialogResult = true;
                Close();
            });

        }

        private void OnUpdateCheck_Click(object sender, RoutedEventArgs e)
        {
            // The prompt names the version held in ExDEGAUpdater.New; only Yes starts the regular,
            // non-test update.
            MessageBoxResult boxResult = MessageBox.Show(this, "새 버전(" + ExDEGAUpdater.New + ")이 있습니다. 업데이트 하세요.", "ExMEGA", MessageBoxButton.YesNo);
            if (boxResult == MessageBoxResult.Yes)
            {
                testVersionUpdate = false;
                BackgroundWorker bgWorker = new BackgroundWorker();
                bgWorker.DoWork += OnExDEGAUpdate;
                bgWorker.RunWorkerAsync();
            }
        }

        private void OnExDEGAUpdate(object sender, DoWorkEventArgs e)
        {
            try
            {
                // All downloads, extraction and setup files live in this folder under the user's
                // ApplicationData, which is created on first use.
                this.directoryPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\lordalor\\ExMEGA\\";
                if (!Directory.Exists(this.directoryPath))
                {
                    Directory.CreateDirectory(this.directoryPath);
                }
                // 기존 파일 제거
                RemoveApplicationFiles();
                // Leftover setup.exe, ExMEGA.vsto and "Application Files" from an earlier run are
                // removed first. ZipFile.ExtractToDirectory throws when a target file already
                // exists.
                RemoveSetupFile();

                // 보안에서 다운로드 받을 수 있도록 도움
                // 파일 공개자 차단을 제거해 줌
                RegistryKey rKey = Registry.CurrentUser;
                using (RegistryKey domainsKey = rKey.CreateSubKey(@"Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\ZoneMap\\Domains"))
                using (RegistryKey hostKey = domainsKey.CreateSubKey("exmega.example"))
                using (RegistryKey newKey = hostKey.CreateSubKey("www"))
                {
                    // Writes the value 2 under "http" in a www subkey for the download host, in
                    // the current user's ZoneMap Domains key.
                    newKey.SetValue("http", 2);
                }

                SetupFileDownload(this.directoryPath, testVersionUpdate);

                string zipPath = "data.zip";
                // The zip is always saved as data.zip whichever build was downloaded, so
                // extraction does not depend on the version name.
                ZipFile.ExtractToDirectory(this.directoryPath + zipPath, this.directoryPath);

                RemoveDownloadFile();

                // Runs only after extraction succeeds. Any exception earlier in the try skips the
                // setup entirely.
                RunSetupFile(testVersionUpdate);
            }
            catch (WebException)
            {
                // A WebException comes from the downloads. For a test build it is reported as "no
                // test version"; otherwise a general update failure message is shown.
                this.Dispatcher.Invoke(() =>
                {
                    if (testVersionUpdate == true)
                    {
                        MessageBox.Show(this, "테스트 버전이 없습니다.", "한빛랩");
                    }
                    else
                    {
                        MessageBox.Show(this, "문제가 있어 업데이트하지 못했습니다." + "\n" + "한빛랩에 문의 해주시기 바랍니다.", "한빛랩");
                    }
                });
                return;
            }
            catch (Exception ex)
            {
                this.Dispatcher.Invoke(() =>
                {
                    // Any other failure, such as extraction, file deletion or registry access, is
                    // shown as the full exception text.
                    MessageBox.Show(this, ex.ToString());
                });
            }
        }

        private void SetupFileDownload(string path, bool test_version)
        {
            using (WebClient client = new WebClient())
            {
                client.DownloadFile("https://www.exmega.example/downloads/ExMEGA/version.info", path + "version.info");

                // The local variable version shadows the version field, so the bound Version
                // property is not changed here.
                string version = File.ReadAllText(path + "version.info").Trim();

                if (test_version == true)
                {
                    // The URL is built from the trimmed contents of version.info, with %20 as an
                    // encoded space. A file holding 1.2.3 yields "ExMEGA%201.2.3-T.zip" here and
                    // "ExMEGA%201.2.3.zip" below.
                    client.DownloadFile("https://www.exmega.example/downloads/ExMEGA/ExMEGA%20" + version + "-T.zip", path + "data.zip");
                }
                else
                {
                    client.DownloadFile("https://www.exmega.example/downloads/ExMEGA/ExMEGA%20" + version + ".zip", path + "data.zip");
                }

            }
        }

        private void RunSetupFile(bool test_version)
        {
            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = this.directoryPath + "setup.exe";
            // Hidden window and CreateNoWindow keep the setup launcher from showing its own
            // console or window.
            info.WindowStyle = ProcessWindowStyle.Hidden;
            info.CreateNoWindow = true;
            using (var process = Process.Start(info))
            {
                process.WaitForExit();

                // setup.exe can exit while VSTOInstaller is still installing, so the first running
                // VSTOInstaller process is also awaited before the result is judged.
                Process[] matchingInstallerInstances = Process.GetProcessesByName("VSTOInstaller");
                if (matchingInstallerInstances.Length > 0)
                {
                    matchingInstallerInstances[0].WaitForExit();
                }

                this.Dispatcher.Invoke(() =>
                {
                    string version = Globals.ExDEGAAddIn.Version;

                    // A test install always counts as finished. A regular install counts as
                    // finished only when ExDEGAUpdater.New equals the add-in's current Version;
                    // anything else is reported as cancelled.
                    if (test_version || ExDEGAUpdater.New.Equals(version))
                    {
                        IsUpdateEnabled = false;
                        MessageBoxResult boxResult =
                        MessageBox.Show("ExMEGA 업데이트가 완료되었습니다." + "\n" +
                                                "업데이트 내용이 적용되기 위해서는 엑셀을 다시 시작해야 합니다." + "\n" +
                                                "종료 하시겠습니까?", "한빛랩",
                                                MessageBoxButton.YesNo,
                                                MessageBoxImage.Question);
                        if (boxResult == MessageBoxResult.Yes)
                        {
                            this.Close();
                            // The dialog is closed before the host application is asked to quit,
                            // so the new build loads on the next start.
                            Globals.ExDEGAAddIn.Application.Quit();
                        }
                    }
                    else
                    {
                        MessageBox.Show("ExMEGA 업데이트를 취소했습니다.","한빛랩", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                });
                    
                // Dispatcher.Invoke is synchronous, so this cleanup runs only after the user has
                // answered the prompt.
                RemoveApplicationFiles();
                RemoveSetupFile();
            }
        }

        private void RemoveDownloadFile()
        {
            // File.Delete does not throw for a missing file, so these calls succeed even after a
            // partial download.
            File.Delete(this.directoryPath + "version.info");
            File.Delete(this.directoryPath + "data.zip");
        }

        private void RemoveSetupFile()
        {
            File.Delete(this.directoryPath + "setup.exe");
            File.Delete(this.directoryPath + "ExMEGA.vsto");
        }

        /// <summary>
        /// Directory.Delete without the recursive flag needs an empty folder, so the files and
        /// subfolders are removed first. The method returns early when the folder does not exist.
        /// </summary>
        private void RemoveApplicationFiles()
        {
            DirectoryInfo di = new DirectoryInfo(this.directoryPath + "Application Files");

            if (!di.Exists)
            {
                return;
            }

            foreach (FileInfo file in di.GetFiles())
            {
                file.Delete();
            }
            foreach (DirectoryInfo dir in di.GetDirectories())
            {
                dir.Delete(true);
            }

            Directory.Delete(this.directoryPath + "Application Files");
        }
        private void OnMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            hiddenTimer.Enabled = true;
        }

        private void OnMouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            hiddenTimer.Enabled = false;
        }
    }
}
