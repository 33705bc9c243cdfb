/*
 * Checks whether a newer version is published remotely. UpdateCheck makes sure the per-user
 * application data folder exists, downloads the version file from the UpdateInfoUrl setting into
 * it, and keeps the trimmed text in the static newVersion that New exposes. It returns true only
 * when that version is strictly greater than the current one.
 */
using System;
using System.IO;
using System.Net;

namespace ExcelAddIn1
{
    public class ExDEGAUpdater
    {
        public const string urlInfo = "https://www.lordalor.example/downloads/ExMEGA/version.info";
        public const string urlExDEGA = "https://www.lordalor.example/downloads/ExMEGA/ExMEGA%20";
        /// <summary>
        /// Set on every UpdateCheck call; nothing else assigns it.
        /// </summary>
        private static string directoryPath;
        private static string newVersion;

        public static string New
        {
            get { return newVersion; }
            set { newVersion = value; }
        }

        public static bool UpdateCheck(string current)
        {
            // 원격지 버전체크 & 실행경로 확인

            directoryPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\ebiogen\ExDEGA\";
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            try
            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.DownloadFile(Properties.Settings.Default.UpdateInfoUrl, directoryPath + "version.info"); // 원격지의 version 파일 다운로드
                    // newVersion is stored before it is parsed, so New can hold the downloaded
                    // text even when the check below throws.
                    newVersion = File.ReadAllText(directoryPath + "version.info").Trim();

                    // Version compares each component as a number, so "1.2.10" is newer than
                    // "1.2.9". A string with fewer than two components, or one that is not
                    // numeric, throws and lands in the catch.
                    if (new Version(newVersion).CompareTo(new Version(current)) > 0)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                // Download, file and parse failures are all reported as "no update".
                return false;
            }
            return false;
        }
    }
}
