using System;
using System.IO;
using SoftUpdateService.Properties;

namespace SoftUpdateService.Models
{
    /// <summary>
    /// 一次更新的参数：来自命令行（-name:value，未知的忽略）和服务配置
    /// </summary>
    public class UpConfig
    {
        public UpConfig(string[] args)
        {
            foreach (string arg in args)
            {
                if (arg.StartsWith("-mode:"))
                {
                    if (Enum.TryParse(arg.Substring("-mode:".Length), out UpdateMode mode))
                        UpdateMode = mode;
                }
                else if (arg.StartsWith("-cv:"))
                    CurrentVersion = arg.Substring("-cv:".Length);
                else if (arg.StartsWith("-gc:"))
                    ApplicationGuid = arg.Substring("-gc:".Length);
                else if (arg.StartsWith("-pid:"))
                    ProcessId = arg.Substring("-pid:".Length);
                else if (arg.StartsWith("-install:"))
                    InstallPath = arg.Substring("-install:".Length);
                else if (arg.StartsWith("-exe:"))
                    ExePath = arg.Substring("-exe:".Length);
                else if (arg.StartsWith("-args:"))
                    LaunchArgs = arg.Substring("-args:".Length);
            }
            UpdateService = new UpdateService
            {
                ServiceUrl = Settings.Default.ServiceUrl,
                MethodUrl = Settings.Default.MethodUrl
            };
        }

        public UpdateMode UpdateMode { get; set; }

        private string currentVersion;
        /// <summary>
        /// 当前版本号，未指定时为1.0.0.0
        /// </summary>
        public string CurrentVersion
        {
            get { return string.IsNullOrEmpty(currentVersion) ? "1.0.0.0" : currentVersion; }
            set { currentVersion = value; }
        }

        public string ApplicationGuid { get; set; }
        public string ProcessId { get; set; }
        public string InstallPath { get; set; }
        public string ExePath { get; set; }
        public string LaunchArgs { get; set; }

        /// <summary>
        /// 下载目录：服务目录下的download
        /// </summary>
        public string DownloadPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "download");

        public UpdateService UpdateService { get; set; }
        public PackageInfo PackageInfo { get; set; }
        public ServicePackageInfo ServicePackageInfo { get; set; }
    }

    /// <summary>
    /// 更新服务地址
    /// </summary>
    public class UpdateService
    {
        public string ServiceUrl { get; set; }
        public string MethodUrl { get; set; }
    }

    /// <summary>
    /// 应用的更新包（服务返回的ver）
    /// </summary>
    public class PackageInfo
    {
        public string version { get; set; }
        public string downloadurl { get; set; }
        public string sha256 { get; set; }
    }

    /// <summary>
    /// 服务自身的更新包（服务返回的ver）
    /// </summary>
    public class ServicePackageInfo
    {
        public string version { get; set; }
        public string downloadurl { get; set; }
        public string sha256 { get; set; }
    }
}
