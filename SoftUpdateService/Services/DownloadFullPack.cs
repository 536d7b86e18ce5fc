/*
 * Full-package mode that reuses SoftUpdate's download, install and restart steps but replaces two
 * of them. NeedUpdate sends the signed request and accepts any non-empty reply, storing its ver
 * package without comparing versions or checking receiveType. CloseApp does nothing, so the
 * running program stays open.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.IO.Pipes;
using SoftUpdateService.Contracts;
using SoftUpdateService.Extensions;
using SoftUpdateService.Helpers;
using SoftUpdateService.Models;
using SoftUpdateService.Properties;
using Newtonsoft.Json;

namespace SoftUpdateService.Services
{
    /// <summary>
    /// 全量包更新，不比较版本，也不关闭程序
    /// </summary>
    public class DownloadFullPack : SoftUpdate
    {
        public override bool NeedUpdate()
        {
            var dict = new Dictionary<string, string>
            {
                { "appKey", Resources.AppKey },
                { "timestamp", DateTime.Now.ToString("MMddHHmmssfff") },
                { "platformCode", Resources.PlatformCode },
                { "gc",  UpConfig.ApplicationGuid },
            };
            // The sign is computed over the four fields above before it is added, so it never
            // covers itself.
            dict.Add("sign", NetHelper.GetSign(dict));
            var url = UpConfig.UpdateService.ServiceUrl + UpConfig.UpdateService.MethodUrl;
            string result = NetHelper.PostUrlAsync(url, dict).Result;
            if (string.IsNullOrWhiteSpace(result))
                return false;

            var jsonObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(result);
            if (jsonObject.Count == 0)
                return false;

            // Storing PackageInfo here is required, because DownloadPackage and InstallUpdate
            // build their paths from its version.
            var ver = JsonConvert.DeserializeObject<PackageInfo>(jsonObject["ver"].ToString());
            UpConfig.PackageInfo = ver;

            return true;
        }

        public override void CloseApp()
        {
        }
    }

}
