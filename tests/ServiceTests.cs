using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.IO.Pipes;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SoftUpdateService;
using SoftUpdateService.Contracts;
using SoftUpdateService.Extensions;
using SoftUpdateService.Models;
using SoftUpdateService.Properties;
using SoftUpdateService.Services;
using Xunit;

public class ServiceTests : IDisposable
{
    static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
    /// <summary>
    /// Shared by all tests of the class, since the server is started once; packages sit in
    /// Root/&lt;guid&gt;/&lt;version&gt;, so tests keep apart by their own guid.
    /// </summary>
    static readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
    /// <summary>
    /// The stub programs on PATH append their command lines here, found through the STUB_LOG
    /// variable set in the static constructor.
    /// </summary>
    static readonly string StubLog = Path.Combine(Root, "calls.log");
    /// <summary>
    /// The service's default download folder (download beside the binaries, as
    /// UpConfigReadsArgumentsAndDefaults checks); Dispose clears it so no test finds packages left
    /// by an earlier one.
    /// </summary>
    static readonly string Download = new UpConfig(new string[0]).DownloadPath;
    readonly string temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
    readonly string guid = Guid.NewGuid().ToString();

    static ServiceTests()
    {
        // As the service joins them: its constructor configures log4net, OnStart runs the pipe server.
        new AppUpdateService();
        var port = new Uri(new UpConfig(new string[0]).UpdateService.ServiceUrl).Port;
        // Same AppSecret as the service, so the MD5 signature of each form POST matches; a
        // mismatch would get 403.
        new UpdateServer.UpdateServer(Root, port, Resources.AppSecret).Start();
        Task.Run(() => new PipeServerService().StartServerAsync());
        // Unix ':' separator; stubs/path goes first so its programs, such as msiexec.exe, are
        // found before any others.
        Environment.SetEnvironmentVariable("PATH", Path.Combine(TelneRaTests.Repo, "stubs", "path") + ":" + Environment.GetEnvironmentVariable("PATH"));
        Environment.SetEnvironmentVariable("STUB_LOG", StubLog);
    }

    public void Dispose()
    {
        Directory.Delete(temp, true);
        if (Directory.Exists(Download)) Directory.Delete(Download, true);
        File.Delete(StubLog);
    }

    static string ReadAll(string file)
    {
        if (!File.Exists(file)) return "";
        // ReadWrite sharing lets the read proceed while the service's logger still holds the file
        // open for writing.
        using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            return reader.ReadToEnd();
    }

    static string Log => ReadAll(Path.Combine(Bin, "SoftUpdateService.log"));

    /// <summary>
    /// Polls every 100 ms until done or ms pass (20 s by default), then asks once more, so a
    /// condition met right at the deadline still gives true.
    /// </summary>
    static bool WaitFor(Func<bool> done, int ms = 20000)
    {
        var watch = Stopwatch.StartNew();
        while (!done() && watch.ElapsedMilliseconds < ms) Thread.Sleep(100);
        return done();
    }

    /// <summary>
    /// One request line out, one reply line back, or null when the service closes the connection
    /// without replying.
    /// </summary>
    static string Ask(string line)
    {
        using (var pipe = new NamedPipeClientStream(".", "AlvorioSoftUpdateName", PipeDirection.InOut))
        {
            pipe.Connect(10000);
            var writer = new StreamWriter(pipe);
            writer.WriteLine(line);
            writer.Flush();
            return new StreamReader(pipe).ReadLine();
        }
    }

    void Publish(string owner, string version, string file, Action<string> write)
    {
        var dir = Directory.CreateDirectory(Path.Combine(Root, owner, version)).FullName;
        write(Path.Combine(dir, file));
    }

    /// <summary>
    /// a.txt names the version so installs can be told apart; sub/b.txt checks that nested folders
    /// are extracted.
    /// </summary>
    void PublishZip(string version) => Publish(guid, version, "app.zip", path =>
    {
        using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            using (var writer = new StreamWriter(zip.CreateEntry("a.txt").Open())) writer.Write("new " + version);
            using (var writer = new StreamWriter(zip.CreateEntry("sub/b.txt").Open())) writer.Write("b");
        }
    });

    /// <summary>A running program of its own name, so that closing it touches nothing else.</summary>
    Process StartApp()
    {
        // With a guid starting '1a2b3c4d', the copy is named app1a2b3c4d.
        var app = Path.Combine(temp, "app" + guid.Substring(0, 8));
        File.Copy("/bin/sleep", app);
        Process.Start("chmod", "+x " + app).WaitForExit();
        return Process.Start(app, "60");
    }

    [Theory]
    [InlineData("")] // the stand-in update server: no newer version
    [InlineData("hang")] // a server that takes the request and never answers
    [InlineData("garbage")] // a server that answers with no JSON
    public void ServiceStartsChecksItselfAndStopsUnderMonoService(string server)
    {
        // The service runs from a copy in temp, so its log, lock file and possibly changed config
        // stay apart from the binaries other tests use.
        foreach (var file in Directory.GetFiles(Bin, "*.dll"))
            File.Copy(file, Path.Combine(temp, Path.GetFileName(file)));
        File.Copy(Path.Combine(Bin, "SoftUpdateService.exe"), Path.Combine(temp, "SoftUpdateService.exe"));
        // Port 0 lets the system pick a free port; the listener is started only for a fake server.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        TcpClient asked = null;
        if (server != "")
        {
            listener.Start();
            File.WriteAllText(Path.Combine(temp, "SoftUpdateService.exe.config"), File.ReadAllText(Path.Combine(Bin, "SoftUpdateService.exe.config"))
                .Replace(new UpConfig(new string[0]).UpdateService.ServiceUrl, "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port));
            // Content-Length 5 matches the body 'error': a complete HTTP answer whose body is no
            // JSON.
            var answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 5\r\n\r\nerror");
            Task.Run(() =>
            {
                asked = listener.AcceptTcpClient();
                if (server == "garbage") asked.GetStream().Write(answer, 0, answer.Length);
            });
        }
        var info = new ProcessStartInfo("mono-service", "-l:service.lock -d:" + temp + " SoftUpdateService.exe") { UseShellExecute = false, WorkingDirectory = temp };
        info.EnvironmentVariables["TMPDIR"] = temp; // its pipe apart from the one these tests run
        // Waits only for the launcher; the service keeps running in the background, as the later
        // kill shows.
        Process.Start(info).WaitForExit();
        var log = Path.Combine(temp, "SoftUpdateService.log");
        // The line that ends the start-up check depends on the server: no newer version, a failed
        // check for garbage, and for a hanging server only the current-version line, as the check
        // never finishes.
        Assert.True(WaitFor(() => ReadAll(log).Contains(server == "" ? "服务没有新版本" : server == "hang" ? "当前服务版本" : "检查更新失败")));
        Assert.Contains("服务启动", ReadAll(log));
        Assert.Contains("当前服务版本：1.0.0.0", ReadAll(log));
        // On Unix the pipe is a socket file named CoreFxPipe_<name> in the temp folder, which
        // TMPDIR made temp.
        Assert.True(WaitFor(() => File.Exists(Path.Combine(temp, "CoreFxPipe_AlvorioSoftUpdateName")))); // the pipe server is up
        Thread.Sleep(1000); // mono-service then takes its signals
        // kill without a signal sends SIGTERM to the pid stored in the lock file, and the service
        // then logs its stop.
        Process.Start("kill", File.ReadAllText(Path.Combine(temp, "service.lock")).Trim()).WaitForExit();
        Assert.True(WaitFor(() => ReadAll(log).Contains("服务停止")), ReadAll(log));
        listener.Stop();
        asked?.Close();
    }

    [Fact]
    public void SelfCheckInstallsNewerServiceOnlyAndLogsInfo()
    {
        // The private self-check, called here without starting the service.
        var check = typeof(AppUpdateService).GetMethod("CheckForUpdates", BindingFlags.NonPublic | BindingFlags.Instance);
        var setup = Path.Combine(Download, "setup.msi");
        try
        {
            // No Root/<ServiceGuid> folder yet, so the server answers Info and its message with
            // the guid reaches the log.
            check.Invoke(new AppUpdateService(), null);
            Assert.Contains("没有可用的更新：" + Resources.ServiceGuid, Log);
            Assert.False(File.Exists(setup));

            Publish(Resources.ServiceGuid, "1.0.0.0", "setup.msi", path => File.WriteAllText(path, "same"));
            // Only text after this point is searched, as the first call already left lines in the
            // log.
            var before = Log.Length;
            check.Invoke(new AppUpdateService(), null);
            Assert.Contains("服务没有新版本", Log.Substring(before));
            Assert.False(File.Exists(setup));

            Publish(Resources.ServiceGuid, "2.0.0.0", "setup.msi", path => File.WriteAllText(path, "newer"));
            check.Invoke(new AppUpdateService(), null);
            Assert.Equal("newer", File.ReadAllText(setup));
            // Polled, since the stub's line may come after Invoke returns.
            Assert.True(WaitFor(() => ReadAll(StubLog).Contains("msiexec.exe /qn /i " + setup + " /norestart")));
        }
        finally
        {
            // Root is shared, so the service folder goes before other tests publish their own
            // service packages.
            Directory.Delete(Path.Combine(Root, Resources.ServiceGuid), true);
        }
    }

    [Theory]
    [InlineData("Normal")]
    [InlineData("Background")]
    public void PipeUpdateDownloadsClosesAppAndInstalls(string mode)
    {
        PublishZip("2.0");
        // The space checks that the quoted -install argument reaches the service whole; a.txt
        // holds 'old' so the overwrite shows.
        var install = Directory.CreateDirectory(Path.Combine(temp, "install dir")).FullName;
        File.WriteAllText(Path.Combine(install, "a.txt"), "old");
        using (var app = StartApp())
        {
            var reply = Ask($"-mode:{mode} -gc:{guid} -cv:1.0 -pid:{app.Id} \"-install:{install}\" -exe:/bin/true");
            Assert.Null(reply); // RestartApp needs Windows' Task Scheduler: logged, no reply
            // The service closed the app named by -pid before installing.
            Assert.True(app.WaitForExit(5000));
        }
        Assert.Equal("new 2.0", File.ReadAllText(Path.Combine(install, "a.txt")));
        Assert.True(File.Exists(Path.Combine(install, "sub", "b.txt")));
        // Both the zip, named after the version, and its extraction folder are removed after
        // installing.
        Assert.False(File.Exists(Path.Combine(Download, "2.0.zip")));
        Assert.False(Directory.Exists(Path.Combine(Download, "2.0")));
        Assert.Contains("客户端错误", Log);
    }

    [Fact]
    public void PipeAnswersNoUpdateForSameVersionInfoAndRepair()
    {
        PublishZip("2.0");
        // Current version equals the published one, so the reply is that there is no update.
        Assert.Equal("没有更新单元或没有新版", Ask($"-mode:Normal -gc:{guid} -cv:2.0"));
        Assert.Equal("没有更新单元或没有新版", Ask($"-mode:Normal -gc:unknown{guid}"));
        Assert.Contains("没有可用的更新：unknown" + guid, Log);
        // Repair has no update class (see EachModeGetsItsUpdate), so it gets the same reply.
        Assert.Equal("没有更新单元或没有新版", Ask($"-mode:Repair -gc:{guid}"));
    }

    [Fact]
    public void DownloadFullInstallsWithoutComparingVersionsOrClosingApp()
    {
        PublishZip("1.0");
        using (var app = StartApp())
        {
            // Published 1.0 is below -cv:3.0, yet DownloadFull installs it into temp and leaves
            // the app running.
            Assert.Null(Ask($"-mode:DownloadFull -gc:{guid} -cv:3.0 -pid:{app.Id} -install:{temp}"));
            Assert.False(app.HasExited);
            app.Kill();
        }
        Assert.Equal("new 1.0", File.ReadAllText(Path.Combine(temp, "a.txt")));
    }

    [Fact]
    public void UnhandledExceptionIsLogged()
    {
        // The guid in the message picks this test's entry out of the shared log.
        typeof(AppUpdateService).Assembly.GetType("SoftUpdateService.Program")
            .GetMethod("CurrentDomain_UnhandledException", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { null, new UnhandledExceptionEventArgs(new InvalidOperationException("boom " + guid), false) });
        Assert.Contains("Unhandled Exception", Log);
        Assert.Contains("boom " + guid, Log);
    }

    [Fact]
    public void SplitArgumentsKeepsQuotedPartsWhole()
    {
        // Runs of spaces give no empty parts, quotes drop out while their spaces stay, and a lone
        // pair of quotes gives an empty string: four parts.
        Assert.Equal(new[] { "-mode:Normal", @"-install:C:\Program Files\App", "-args:a b", "" },
            "-mode:Normal  \"-install:C:\\Program Files\\App\" -args:\"a b\" \"\"".SplitArguments());
    }

    [Fact]
    public void UpConfigReadsArgumentsAndDefaults()
    {
        var config = new UpConfig(new[] { "-mode:Background", "-cv:2.1", "-gc:g", "-pid:42", "-install:/opt/app", "-exe:/opt/app/a.exe", "-args:-x", "-other:1" });
        Assert.Equal(UpdateMode.Background, config.UpdateMode);
        Assert.Equal("2.1", config.CurrentVersion);
        Assert.Equal("g", config.ApplicationGuid);
        Assert.Equal("42", config.ProcessId);
        Assert.Equal("/opt/app", config.InstallPath);
        Assert.Equal("/opt/app/a.exe", config.ExePath);
        Assert.Equal("-x", config.LaunchArgs);

        // Items without a known switch are skipped, and an unknown mode gives Self.
        var defaults = new UpConfig(new[] { "UPDATE_MODE_PLACEHOLDER", "CURRENT_VERSION_PLACEHOLDER 1.2.3.4", "-mode:Unknown" });
        Assert.Equal(UpdateMode.Self, defaults.UpdateMode);
        Assert.Equal("1.0.0.0", defaults.CurrentVersion);
        Assert.Equal(Path.Combine(Bin, "download"), defaults.DownloadPath);
        Assert.StartsWith("http://127.0.0.1:", defaults.UpdateService.ServiceUrl);
    }

    [Theory]
    [InlineData(UpdateMode.Self, typeof(ServiceUpdate))]
    [InlineData(UpdateMode.Normal, typeof(SoftUpdate))]
    [InlineData(UpdateMode.Background, typeof(BackgroundUpdate))]
    [InlineData(UpdateMode.DownloadFull, typeof(DownloadFullPack))]
    [InlineData(UpdateMode.Repair, null)]
    public void EachModeGetsItsUpdate(UpdateMode mode, Type type)
    {
        // For Repair CreateInstance returns null, so the type compared is null.
        var update = SoftUpdateClass.CreateInstance(new UpConfig(new[] { "-mode:" + mode }));
        Assert.Equal(type, update?.GetType());
    }

    [Fact]
    public void DownloadRefusesPackageUnlikeTheAnnouncedOne()
    {
        PublishZip("2.0");
        Publish(Resources.ServiceGuid, "2.0.0.0", "setup.msi", path => File.WriteAllText(path, "newer"));
        try
        {
            var updates = new ISoftUpdate[] { new SoftUpdate { UpConfig = new UpConfig(new[] { "-gc:" + guid }) }, new ServiceUpdate { UpConfig = new UpConfig(new string[0]) } };
            foreach (var update in updates) Assert.True(update.NeedUpdate());
            // Changed after the announcement, the served bytes no longer match the announced
            // SHA-256, so each download returns false.
            File.WriteAllText(Path.Combine(Root, guid, "2.0", "app.zip"), "changed");
            File.WriteAllText(Path.Combine(Root, Resources.ServiceGuid, "2.0.0.0", "setup.msi"), "changed");
            foreach (var update in updates) Assert.False(update.DownloadPackage());
        }
        finally
        {
            Directory.Delete(Path.Combine(Root, Resources.ServiceGuid), true);
        }
    }

    [Fact]
    public void InstallUpdateRefusesBrokenZip()
    {
        var config = new UpConfig(new[] { "-install:" + temp }) { DownloadPath = temp, PackageInfo = new PackageInfo { version = "9.9" } };
        File.WriteAllText(Path.Combine(temp, "9.9.zip"), "not a zip");
        // A package that is no zip gives false rather than an exception.
        Assert.False(new SoftUpdate { UpConfig = config }.InstallUpdate());
    }
}
