/*
 * Declares the update steps an implementation supplies (check, download, close, install, restart),
 * all sharing one UpConfig.
 */
using SoftUpdateService.Models;

namespace SoftUpdateService.Contracts
{
    public interface ISoftUpdate
    {
        UpConfig UpConfig { get; set; }

        bool NeedUpdate();
        bool DownloadPackage();
        void CloseApp();
        bool InstallUpdate();
        void RestartApp();
    }
}
