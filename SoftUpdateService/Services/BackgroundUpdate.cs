/*
 * Background update mode: it keeps every SoftUpdate step, and its InstallUpdate override only
 * calls the base zip extraction and copy.
 */
using System.IO.Pipes;
using System.Security.Cryptography;
using SoftUpdateService.Contracts;
using SoftUpdateService.Extensions;
using SoftUpdateService.Helpers;
using SoftUpdateService.Models;
using SoftUpdateService.Properties;
using Newtonsoft.Json;

namespace SoftUpdateService.Services
{
    /// <summary>
    /// 后台更新
    /// </summary>
    public class BackgroundUpdate : SoftUpdate
    {
        public override bool InstallUpdate()
        {
            return base.InstallUpdate();
        }

    }

}
