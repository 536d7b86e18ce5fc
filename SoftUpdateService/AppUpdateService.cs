/*
 * Runs as a Windows service that checks for its own updates once at start and then every 24 hours,
 * and answers update requests over a named pipe. OnStart arms the timer, starts one check on a
 * thread-pool task, then awaits the pipe server loop, which never returns. Each check builds an
 * UpConfig from fixed arguments that include the assembly version, asks SoftUpdateClass for an
 * updater, and downloads and installs only when NeedUpdate reports a newer package. A failed check
 * is logged rather than thrown, so the timer keeps firing.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using SoftUpdateService.Contracts;
using SoftUpdateService.Models;
using SoftUpdateService.Properties;
using SoftUpdateService.Services;

namespace SoftUpdateService
{
    public class AppUpdateService : ServiceBase
    {
        private PipeServerService _pipeServerService;
        private Timer updateCheckTimer;
        private IContainer components;

        public AppUpdateService()
        {
            InitializeComponent();
            // log4net is set up from embedded resource text in the constructor, so logging works
            // before OnStart runs.
            log4net.Config.XmlConfigurator.Configure(new MemoryStream(Encoding.UTF8.GetBytes(Resources.log4net)));
        }

        protected override async void OnStart(string[] args)
        {
            Logger.Log.Info("服务启动");
            // 86,400,000 ms is 24 hours, and AutoReset repeats it until OnStop.
            updateCheckTimer = new Timer(86400000);
            updateCheckTimer.Elapsed += OnUpdateCheck;
            updateCheckTimer.AutoReset = true;
            updateCheckTimer.Enabled = true;
            updateCheckTimer.Start();
            // 检查在后台进行，不耽误服务启动和管道服务
            _ = Task.Run(() => OnUpdateCheck(this, null));

            _pipeServerService = new PipeServerService();
            // Because OnStart is async void, it returns to the service controller at the first
            // await that does not finish at once, so the endless pipe loop does not hold up
            // service start.
            await _pipeServerService.StartServerAsync();
        }

        protected override void OnStop()
        {
            Logger.Log.Info("服务停止");
            updateCheckTimer?.Stop();
            updateCheckTimer?.Dispose();
        }

        private void OnUpdateCheck(object sender, ElapsedEventArgs e)
        {
            try
            {
                CheckForUpdates();
            }
            catch (Exception ex)
            {
                Logger.Log.Error("检查更新失败", ex);
            }
        }

        private void CheckForUpdates()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            Logger.Log.Info(string.Format("当前服务版本：{0}", version));

            var args = new string[]
            {
                "UPDATE_MODE_PLACEHOLDER",
                string.Format("CURRENT_VERSION_PLACEHOLDER {0}", version)
            };
            ISoftUpdate softUpdate = SoftUpdateClass.CreateInstance(new UpConfig(args));
            if (softUpdate == null || !softUpdate.NeedUpdate())
            {
                Logger.Log.Info("服务没有新版本");
                return;
            }

            if (softUpdate.DownloadPackage())
            {
                Logger.Log.Info("下载完成，开始安装");
                softUpdate.InstallUpdate();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ServiceName = "SoftUpdateService";
        }
    }
}
