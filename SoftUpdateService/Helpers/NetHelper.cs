using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using SoftUpdateService.Properties;

namespace SoftUpdateService.Helpers
{
    public static class NetHelper
    {
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// 签名：参数按键排序拼成key=value&amp;...，加上AppSecret，取MD5（十六进制小写）
        /// </summary>
        public static string GetSign(Dictionary<string, string> dict)
        {
            var text = string.Join("&", dict.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value)) + Resources.AppSecret;
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower();
            }
        }

        /// <summary>
        /// 表单POST，返回应答内容；请求失败返回空字符串
        /// </summary>
        public static async Task<string> PostUrlAsync(string url, Dictionary<string, string> dict)
        {
            try
            {
                using (var response = await client.PostAsync(url, new FormUrlEncodedContent(dict)).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("请求失败：" + url, ex);
                return "";
            }
        }

        /// <summary>
        /// 下载文件，保存成功返回true
        /// </summary>
        public static async Task<bool> DownloadFileAsync(string url, string file)
        {
            try
            {
                using (var response = await client.GetAsync(url).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    using (var stream = File.Create(file))
                    {
                        await response.Content.CopyToAsync(stream).ConfigureAwait(false);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log.Error("下载失败：" + url, ex);
                return false;
            }
        }

        /// <summary>
        /// 校验文件的SHA256（十六进制），与服务返回的一致才可安装
        /// </summary>
        public static bool CheckFileHash(string file, string sha256)
        {
            using (var sha = SHA256.Create())
            using (var stream = File.OpenRead(file))
            {
                if (string.Equals(BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", ""), sha256, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            Logger.Log.Error("文件校验失败：" + file);
            return false;
        }
    }
}
