/*
 * Default update flow for an application shipped as a zip. NeedUpdate asks the update server with
 * a signed request and keeps the returned PackageInfo only when its version is newer.
 * DownloadPackage saves it as version.zip and verifies its SHA-256, and InstallUpdate extracts it
 * into a version-named folder, copies that over InstallPath and removes the temporary files. The
 * pipe server calls CloseApp, InstallUpdate and RestartApp in that order after a successful
 * download. Every method except RestartApp is virtual, so other modes can replace single steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using SoftUpdateService.Contracts;
using SoftUpdateService.Extensions;
using SoftUpdateService.Helpers;
using SoftUpdateService.Models;
using SoftUpdateService.Properties;
using Microsoft.Win32.TaskScheduler;
using Newtonsoft.Json;

namespace SoftUpdateService.Services
{
    /// <summary>
    /// 常规更新：下载zip包，解压后拷贝到安装目录
    /// </summary>
    public class SoftUpdate : ISoftUpdate
    {
        public UpConfig UpConfig { get; set; }

        public virtual bool NeedUpdate()
        {
            var dict = new Dictionary<string, string>
            {
                { "appKey", Resources.AppKey },
                { "timestamp", DateTime.Now.ToString("MMddHHmmssfff") },
                { "platformCode", Resources.PlatformCode },
                { "gc",  UpConfig.ApplicationGuid },
            };
            dict.Add("sign", NetHelper.GetSign(dict));
            var url = UpConfig.UpdateService.ServiceUrl + UpConfig.UpdateService.MethodUrl;
            string result = NetHelper.PostUrlAsync(url, dict).Result;
            if (string.IsNullOrWhiteSpace(result))
                return false;

            var jsonObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(result);
            if (jsonObject.Count == 0)
                return false;

            var receiveType = jsonObject["receiveType"].ToString();
            if (receiveType.Equals("Info"))
            {
                Logger.Log.Info(jsonObject["senderMsg"]);
                return false;
            }

            var ver = JsonConvert.DeserializeObject<PackageInfo>(jsonObject["ver"].ToString());
            var serviceVer = new Version(ver.version);
            var currentVer = new Version(UpConfig.CurrentVersion);
            if (serviceVer.CompareTo(currentVer) <= 0)
            {
                return false;
            }
            UpConfig.PackageInfo = ver;
            return true;
        }

        public virtual bool DownloadPackage()
        {
            var tempDir = UpConfig.DownloadPath;
            if (!Directory.Exists(tempDir))
                Directory.CreateDirectory(tempDir);

            // For version "2.0.1" this is DownloadPath\2.0.1.zip. InstallUpdate rebuilds the same
            // path, so PackageInfo must stay unchanged between the two calls.
            var fileName = Path.Combine(tempDir, UpConfig.PackageInfo.version + ".zip");
            Logger.Log.Info("下载文件：" + fileName);
            return NetHelper.DownloadFileAsync(UpConfig.PackageInfo.downloadurl, fileName).Result
                && NetHelper.CheckFileHash(fileName, UpConfig.PackageInfo.sha256);
        }

        public virtual bool InstallUpdate()
        {
            Logger.Log.Info("安装目录：" + UpConfig.InstallPath);
            var zipPath = Path.Combine(UpConfig.DownloadPath, UpConfig.PackageInfo.version + ".zip");
            try
            {
                var outpath = Path.Combine(UpConfig.DownloadPath, UpConfig.PackageInfo.version);
                // Clearing leftovers from an earlier attempt comes first, because extraction into
                // existing files can fail.
                DirectoryOpi.Delete(outpath);
                ZipFile.ExtractToDirectory(zipPath, outpath);
                DirectoryOpi.Copy(outpath, UpConfig.InstallPath);
                DirectoryOpi.Delete(outpath);
                File.Delete(zipPath);
                return true;
            }
            catch (Exception ex)
            {
                // Any extraction or copy exception becomes a false result, and the zip is kept.
                Logger.Log.Info("安装失败", ex);
                return false;
            }
        }

        public virtual void CloseApp()
        {
            var pid = UpConfig.ProcessId;
            if (int.TryParse(pid, out var processId))
            {
                Logger.Log.Info("关闭主程序：" + pid);
                var process = Process.GetProcessById(processId);
                // Every process with the same name whose executable path matches is killed, not
                // only the given id. The loop waits for each one to exit before install begins.
                var processList = Process.GetProcessesByName(process.ProcessName);
                foreach (var p in processList)
                {
                    try
                    {
                        // MainModule can throw for processes this account cannot read, so it is
                        // caught per process and the loop goes on.
                        if (p.MainModule.FileName == process.MainModule.FileName)
                        {
                            p.Kill();
                            while (!p.HasExited)
                            {
                                System.Threading.Thread.Sleep(100);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Info("找不到文件", ex);
                    }
                }
            }
        }

        public void RestartApp()
        {
            // Launches ExePath with LaunchArgs through a scheduled task named CompleteUpdate.
            TaskSchedulerHelper.AddOrRunWinTask("CompleteUpdate", UpConfig.ExePath, UpConfig.LaunchArgs);
        }

    }

}
