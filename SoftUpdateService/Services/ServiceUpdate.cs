/*
 * Updates the service itself from an MSI package. NeedUpdate sends a signed request keyed by the
 * service GUID, logs an Info reply as a message, and reports an update only when the server
 * version is greater than UpConfig.CurrentVersion, storing that package info. DownloadPackage
 * saves the package to a fixed setup.msi in the download folder and checks its SHA-256 hash, and
 * InstallUpdate hands that file to msiexec. CloseApp and RestartApp are empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using Microsoft.Win32.TaskScheduler;
using SoftUpdateService.Contracts;
using SoftUpdateService.Extensions;
using SoftUpdateService.Helpers;
using SoftUpdateService.Models;
using SoftUpdateService.Properties;
using Newtonsoft.Json;

namespace SoftUpdateService.Services
{
    /// <summary>
    /// Windows服务自身更新，下载并安装MSI更新包
    /// </summary>
    public class ServiceUpdate : ISoftUpdate
    {
        public UpConfig UpConfig { get; set; }

        public bool NeedUpdate()
        {
            var dict = new Dictionary<string, string>
            {
                { "appKey", Resources.AppKey },
                { "timestamp", DateTime.Now.ToString("MMddHHmmssfff") },
                { "platformCode", Resources.PlatformCode },
                { "serviceGuid",  Resources.ServiceGuid },
                { "ClientIP", "CLI" },
            };
            // The sign covers the five fields above and is added after them.
            dict.Add("sign", NetHelper.GetSign(dict));
            var url = UpConfig.UpdateService.ServiceUrl + UpConfig.UpdateService.MethodUrl;
            string result = NetHelper.PostUrlAsync(url, dict).Result;
            if (string.IsNullOrWhiteSpace(result))
                return false;

            var jsonObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(result);
            if (jsonObject.Count == 0)
                return false;

            var receiveType = jsonObject["receiveType"].ToString();
            // An Info reply carries a server message to log instead of a package.
            if (receiveType.Equals("Info"))
            {
                Logger.Log.Info(jsonObject["senderMsg"]);
                return false;
            }

            var ver = JsonConvert.DeserializeObject<ServicePackageInfo>(jsonObject["ver"].ToString());
            // Version compares part by part as numbers: server "1.10.0" against current "1.9.0"
            // returns greater, so an update is reported, while equal versions return false and
            // leave ServicePackageInfo unset.
            var serviceVer = new Version(ver.version);
            var currentVer = new Version(UpConfig.CurrentVersion);
            if (serviceVer.CompareTo(currentVer) <= 0)
            {
                return false;
            }
            UpConfig.ServicePackageInfo = ver;
            return true;
        }

        public bool DownloadPackage()
        {
            var tempDir = UpConfig.DownloadPath;
            if (!Directory.Exists(tempDir))
                Directory.CreateDirectory(tempDir);

            var fileName = Path.Combine(tempDir, "setup.msi");
            Logger.Log.Info("下载文件：" + fileName);
            // The && means the hash is checked only after a successful download, and a mismatch
            // returns false.
            return NetHelper.DownloadFileAsync(UpConfig.ServicePackageInfo.downloadurl, fileName).Result
                && NetHelper.CheckFileHash(fileName, UpConfig.ServicePackageInfo.sha256);
        }

        public bool InstallUpdate()
        {
            var setupPath = Path.Combine(UpConfig.DownloadPath, "setup.msi");
            // The fixed name must match the one DownloadPackage writes.
            if (!File.Exists(setupPath))
                return false;
            InstallMsi(setupPath);
            return true;

        }
        /// <summary>
        /// 静默安装MSI：msiexec /qn /i "MSI路径" /norestart
        /// </summary>
        /// <param name="msiPath"></param>
        private void InstallMsi(string msiPath)
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = "msiexec.exe",
                Arguments = "/qn /i \"" + msiPath + "\" /norestart",
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var process = new Process { StartInfo = startInfo })
            {
                // The process object is disposed right after launch without waiting, so
                // InstallUpdate reports true as soon as msiexec starts.
                process.Start();
            }
        }

        public void CloseApp()
        {
        }

        public void RestartApp()
        {
        }

    }

}
