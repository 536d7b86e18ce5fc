/*
 * Accepts update requests from local clients over a named pipe, one text line per request.
 * StartServerAsync creates a new server instance for each connection and hands the connected
 * stream to a thread-pool task, so several clients can be served at once. Each line is split into
 * arguments, turned into an UpConfig and run through the chosen updater: check, download, then
 * close app, install and restart. The reply line is a fixed message when there is nothing to do,
 * and empty otherwise.
 */
using SoftUpdateService.Contracts;
using SoftUpdateService.Extensions;
using SoftUpdateService.Models;
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;

namespace SoftUpdateService.Services
{
    public class PipeServerService
    {
        public async Task StartServerAsync()
        {
            while (true)
            {
                // MaxAllowedServerInstances lets a new listener open while earlier clients are
                // still connected.
                var server = new NamedPipeServerStream(
                    "AlvorioSoftUpdateName",
                    PipeDirection.InOut,
                    NamedPipeServerStream.MaxAllowedServerInstances,
                    PipeTransmissionMode.Byte,
                    PipeOptions.Asynchronous);

                await server.WaitForConnectionAsync();

                _ = Task.Run(() => HandleClientAsync(server));
            }
        }
        async Task HandleClientAsync(NamedPipeServerStream server)
        {
            using (var reader = new StreamReader(server))
            using (var writer = new StreamWriter(server))
            {
                try
                {
                    while (server.IsConnected)
                    {
                        var message = await reader.ReadLineAsync();
                        // End of stream or an empty line ends this client's session.
                        if (string.IsNullOrEmpty(message))
                            break;

                        var response = HandleParameter(message);
                        await writer.WriteLineAsync(response);
                        writer.Flush();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("客户端错误", ex);
                }
            }
            server.Dispose();
        }
        private string HandleParameter(string parameter)
        {
            var args = parameter.SplitArguments();
            var upConfig = new UpConfig(args);

            var softUpdate = SoftUpdateClass.CreateInstance(upConfig);
            if (softUpdate == null || !softUpdate.NeedUpdate())
                return "没有更新单元或没有新版";

            if (softUpdate.DownloadPackage())
            {
                softUpdate.CloseApp();
                softUpdate.InstallUpdate();
                softUpdate.RestartApp();
            }

            return "";
        }
    }

}
