/*
 * Runs the update service as a Windows service through ServiceBase.Run, and logs any exception
 * that no code catches.
 */
using System;
using System.ServiceProcess;

namespace SoftUpdateService
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        static void Main()
        {
            // Subscribed before ServiceBase.Run so exceptions thrown while the service runs are
            // also logged.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new AppUpdateService()
            };
            ServiceBase.Run(ServicesToRun);
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception; then ex is null.
            var ex = e.ExceptionObject as Exception;
            Logger.Log.Error("Unhandled Exception", ex);
        }
    }
}
