/*
 * Factory that maps UpConfig.UpdateMode to an updater: Self gives ServiceUpdate, Normal gives
 * SoftUpdate, DownloadFull gives DownloadFullPack, Background gives BackgroundUpdate, and any
 * other value gives null, which AppUpdateService and the pipe server treat as no update. The
 * updater receives the same UpConfig instance, so values NeedUpdate stores there are seen by the
 * later steps.
 */
using SoftUpdateService.Contracts;
using SoftUpdateService.Extensions;
using Microsoft.Win32.TaskScheduler;
using SoftUpdateService.Helpers;
using SoftUpdateService.Models;

namespace SoftUpdateService.Services
{
    public class SoftUpdateClass
    {
        public static ISoftUpdate CreateInstance(UpConfig upConfig)
        {
            ISoftUpdate softUpdate;
            switch (upConfig.UpdateMode)
            {
                case UpdateMode.Self:
                    softUpdate = new ServiceUpdate();
                    break;
                case UpdateMode.Normal:
                    softUpdate = new SoftUpdate();
                    break;
                case UpdateMode.DownloadFull:
                    softUpdate = new DownloadFullPack();
                    break;
                case UpdateMode.Background:
                    softUpdate = new BackgroundUpdate();
                    break;
                default: return null;
            }
            softUpdate.UpConfig = upConfig;
            return softUpdate;
        }

    }
}
