// Stand-in for the update server that SoftUpdateService asks, listening on 127.0.0.1 only.
// It answers the signed form POST with {receiveType, senderMsg, ver: {version, downloadurl, sha256}} from
// the folder it is given: ROOT/<guid>/<version>/ holding a zip (an application) or setup.msi (the
// service); the newest version folder wins. A guid with nothing answers "Info". GET /files/...
// serves the files under ROOT. Start: UpdateServer.exe ROOT (Port and AppSecret in its config).
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;

namespace UpdateServer
{
    public class UpdateServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string root;
        private readonly string secret;
        private readonly string prefix;

        public UpdateServer(string root, int port, string secret)
        {
            this.root = root;
            this.secret = secret;
            prefix = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(prefix);
        }

        public static void Main(string[] args)
        {
            var server = new UpdateServer(Path.GetFullPath(args[0]), int.Parse(ConfigurationManager.AppSettings["Port"]), ConfigurationManager.AppSettings["AppSecret"]);
            server.Start();
            Console.WriteLine("update server on " + server.prefix + " serving " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        Handle(listener.GetContext());
                    }
                    catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            using (var response = context.Response)
            {
                var request = context.Request;
                if (request.HttpMethod == "GET" && request.Url.AbsolutePath.StartsWith("/files/"))
                {
                    var file = Path.Combine(root, Uri.UnescapeDataString(request.Url.AbsolutePath.Substring("/files/".Length)));
                    if (!File.Exists(file))
                    {
                        response.StatusCode = 404;
                        return;
                    }
                    var bytes = File.ReadAllBytes(file);
                    response.ContentLength64 = bytes.Length;
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                    return;
                }
                NameValueCollection form;
                using (var reader = new StreamReader(request.InputStream))
                {
                    form = HttpUtility.ParseQueryString(reader.ReadToEnd());
                }
                if (form["sign"] != Sign(form))
                {
                    response.StatusCode = 403;
                    return;
                }
                var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Answer(form["gc"] ?? form["serviceGuid"], form["serviceGuid"] != null)));
                response.ContentType = "application/json; charset=utf-8";
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
        }

        private string Sign(NameValueCollection form)
        {
            var keys = form.AllKeys.Where(k => k != "sign").OrderBy(k => k, StringComparer.Ordinal);
            var text = string.Join("&", keys.Select(k => k + "=" + form[k])) + secret;
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower();
            }
        }

        private object Answer(string guid, bool service)
        {
            var dir = Path.Combine(root, guid ?? "");
            var newest = guid != null && Directory.Exists(dir)
                ? Directory.GetDirectories(dir).Select(Path.GetFileName).Where(v => Version.TryParse(v, out _)).OrderBy(v => new Version(v)).LastOrDefault()
                : null;
            var file = newest == null ? null : Directory.GetFiles(Path.Combine(dir, newest), service ? "setup.msi" : "*.zip").FirstOrDefault();
            if (file == null)
            {
                return new { receiveType = "Info", senderMsg = "没有可用的更新：" + guid };
            }
            var url = prefix + "files/" + guid + "/" + newest + "/" + Uri.EscapeDataString(Path.GetFileName(file));
            using (var sha = SHA256.Create())
            using (var stream = File.OpenRead(file))
            {
                var sha256 = BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "");
                return new { receiveType = "Update", senderMsg = "", ver = new { version = newest, downloadurl = url, sha256 } };
            }
        }
    }
}
