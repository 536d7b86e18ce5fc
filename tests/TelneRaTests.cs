/*
 * Tests the TelneRa updater, a WinForms program, in two ways. In process, frmMain is opened with
 * arguments and its private controls are reached by reflection. As a separate Mono process, it
 * runs with stub programs on PATH that log their calls. The assembly attribute below turns off
 * parallel runs for every test class, since tests share the UpConfig singleton, the working
 * directory and the version list file. Each test gets a fresh singleton and a temp working folder,
 * which Dispose restores and deletes along with the version list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DSkin.Controls;
using TelneRa;
using TelneRa.Bizlogic;
using TelneRa.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TelneRaTests : IDisposable
{
    static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
    static readonly string SampleConfig = Path.Combine(Bin, "upconfig.xml");
    readonly string temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
    readonly string cwd = Environment.CurrentDirectory;
    readonly List<Form> forms = new List<Form>();

    public TelneRaTests()
    {
        // Clearing the private m_Instance lets UpConfig.Instance build a new config, so one test's
        // settings do not carry into the next.
        typeof(UpConfig).GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // Relative names used below, such as noSource.xml or a.txt, land in temp.
        Environment.CurrentDirectory = temp;
    }

    public void Dispose()
    {
        forms.ForEach(f => f.Dispose());
        Environment.CurrentDirectory = cwd;
        // VersionTxtPath need not lie in temp, so the version list is deleted by itself.
        File.Delete(UpConfig.Instance.VersionTxtPath);
        Directory.Delete(temp, true);
    }

    /// <summary>
    /// Reads a private field declared on the owner's runtime type, e.g. a designer control such as
    /// btnUpdate.
    /// </summary>
    internal static T Get<T>(object owner, string field) =>
        (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

    /// <summary>
    /// Runs Application.DoEvents every 20 ms so timers and posted updates on this UI thread still
    /// happen while waiting; 15 s by default.
    /// </summary>
    internal static bool Pump(Func<bool> done, int ms = 15000)
    {
        var watch = Stopwatch.StartNew();
        while (!done() && watch.ElapsedMilliseconds < ms)
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
        return done();
    }

    /// <summary>
    /// Raises Click through the protected OnClick; DSkinButton's Click is the Label's, so its
    /// handlers run.
    /// </summary>
    static void Click(Control control) =>
        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });

    /// <summary>
    /// Items 1.5 and 2.0, both marked must; lastImportant sets only 2.0 important ('1') or not
    /// ('0').
    /// </summary>
    static void WriteVersions(string lastImportant) => File.WriteAllText(UpConfig.Instance.VersionTxtPath,
        "[{version:'1.5',rowguid:'r15',md5:'x',isimportant:'0',ismust:'1'},{version:'2.0',rowguid:'r20',md5:'x',isimportant:'" + lastImportant + "',ismust:'1'}]");

    frmMain Open(params string[] args)
    {
        // The config is set before the form exists; DoEvents after Show lets its load handling run
        // before the test looks.
        UpConfig.Instance.InitByArgs(args);
        var form = new frmMain();
        forms.Add(form);
        form.Show();
        Application.DoEvents();
        return form;
    }

    [Fact]
    public void NormalModeWithoutUpdateShowsConfigAndClosesWithoutQuestion()
    {
        // Without -nv no newer version is known, so the form shows the no-update tip and an OK
        // button.
        var form = Open("-normal", SampleConfig);
        Assert.Equal("软件更新", form.Text);
        Assert.Equal("TelneRa当前版本号", Get<DSkinLabel>(form, "lblCurVersion").Text);
        Assert.Equal("暂无可用的更新,您的系统已经是最新的版本", Get<DSkinLabel>(form, "lblTip").Text);
        Assert.Equal("确定", Get<DSkinButton>(form, "btnUpdate").Text);
        form.Close();
        // No question is asked here, and a form opened with Show is disposed by Close.
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void NewVersionListLoadsAndUpdateWithoutPackageFailsToManualDownload()
    {
        WriteVersions("0");
        var form = Open("-normal", "-nv:2.0", SampleConfig);
        var button = Get<DSkinButton>(form, "btnUpdate");
        Assert.Equal("立即更新", button.Text);
        Assert.Equal(2, UpConfig.Instance.UpdateItems.Count);
        // Starting puts a ucStatus in the bottom panel and picks the item whose version matches
        // -nv:2.0.
        Click(button);
        var status = Get<DSkinPanel>(form, "pnlBottom").Controls.OfType<ucStatus>().Single();
        Assert.Equal("r20", UpConfig.Instance.updateItem.rowguid);
        // Pumped until the download has failed and the manual-download button shows.
        Assert.True(Pump(() => Get<DSkinButton>(status, "btnManual").Visible));
        Assert.Equal("手动下载", Get<DSkinButton>(status, "btnManual").Text);
        Assert.Equal("更新失败", Get<DSkinLabel>(status, "lblProgressValue").Text);
    }

    [Fact]
    public void AutoModeWithImportantUpdateCountsDownThenStartsAndAsksBeforeClosing()
    {
        // '1' makes 2.0 important, which with -auto starts a countdown on the button.
        WriteVersions("1");
        var form = Open("-auto", "-nv:2.0", SampleConfig);
        var button = Get<DSkinButton>(form, "btnUpdate");
        var texts = new List<string>();
        button.TextChanged += (s, e) => texts.Add(button.Text);
        Assert.True(Pump(() => Get<DSkinPanel>(form, "pnlBottom").Controls.OfType<ucStatus>().Any()));
        // Six texts, 5 down to 0, before the status control appears, so the update started by
        // itself.
        Assert.Equal(new[] { "确定(5)", "确定(4)", "确定(3)", "确定(2)", "确定(1)", "确定(0)" }, texts);
        Assert.False(UpConfig.Instance.SlientUpdate);

        string question = null;
        // Close blocks in a modal message box; this UI-thread timer ticks inside the box's loop,
        // reads its private msgbox_text and answers Cancel.
        var answer = new System.Windows.Forms.Timer { Interval = 200 };
        answer.Tick += (s, e) =>
        {
            var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
            if (box == null) return;
            answer.Stop();
            question = Get<string>(box, "msgbox_text");
            box.DialogResult = DialogResult.Cancel;
        };
        answer.Start();
        form.Close();
        Assert.Equal("软件正在更新中,现在取消可能会造成程序损坏,确认取消吗", question);
        // Cancel keeps the update going and the form open.
        Assert.False(form.IsDisposed);
    }

    [Fact]
    public void AutoRepairHidesUpdateButtonAndStartsFileCheck()
    {
        Exception error = null;
        // The repair's file check fails with an IOException on the UI thread; this handler catches
        // it there.
        ThreadExceptionEventHandler handler = (s, e) => error = e.Exception;
        Application.ThreadException += handler;
        try
        {
            var form = Open("-autoRepair", SampleConfig);
            Assert.False(Get<DSkinButton>(form, "btnUpdate").Visible);
            Assert.Single(Get<DSkinPanel>(form, "pnlMiddle").Controls.OfType<ucRepair>());
        }
        finally
        {
            Application.ThreadException -= handler;
        }
        Assert.Contains(@"localfiles\cache\Config.xml", UpConfig.Instance.CheckXmlConfigName);
        Assert.IsAssignableFrom<IOException>(error);
    }

    /// <summary>Runs TelneRa.exe as its users do, under Mono on this display, with the stubs on PATH.</summary>
    internal static Process Start(string exe, string args, string stubLog)
    {
        // The exe path is quoted for spaces; running in its own folder lets a relative
        // upconfig.xml resolve there.
        var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + args) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(exe) };
        info.EnvironmentVariables["STUB_LOG"] = stubLog;
        info.EnvironmentVariables["PATH"] = Path.Combine(Repo, "stubs", "path") + ":" + Environment.GetEnvironmentVariable("PATH");
        return Process.Start(info);
    }

    internal static string Repo
    {
        get
        {
            var dir = new DirectoryInfo(Bin);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs"))) dir = dir.Parent;
            return dir.FullName;
        }
    }

    [Fact]
    public void SilentUpdateTakesPackageAlreadyThereAndStartsItQuietly()
    {
        // Put in place before the run, as a script that logs its arguments.
        var package = Path.Combine(Bin, "down", "TelneRa2.0.exe");
        Directory.CreateDirectory(Path.GetDirectoryName(package));
        File.WriteAllText(package, "#!/bin/sh\necho package \"$@\" >> \"$STUB_LOG\"\n");
        Process.Start("chmod", "+x \"" + package + "\"").WaitForExit();
        // The listed MD5 is the script's own, so the updater takes the file already there instead
        // of downloading.
        File.WriteAllText(UpConfig.Instance.VersionTxtPath, "[{version:'2.0',rowguid:'r20',isimportant:'0',ismust:'1',md5:'" + Crypt.MD5(package) + "'}]");
        var log = Path.Combine(temp, "calls.log");
        try
        {
            using (var updater = Start(Path.Combine(Bin, "TelneRa.exe"), "-auto -nv:2.0 upconfig.xml", log))
            {
                Assert.True(updater.WaitForExit(60000));
                Assert.Equal(0, updater.ExitCode);
            }
            // The only call logged is the package run quietly with /qn.
            Assert.Equal("package /qn", File.ReadAllText(log).Trim());
        }
        finally
        {
            Directory.Delete(Path.GetDirectoryName(package), true);
        }
    }

    [Fact]
    public void ManualDownloadOpensHelpUrlInBrowserAndEnds()
    {
        WriteVersions("0");
        var log = Path.Combine(temp, "calls.log");
        using (var updater = Start(Path.Combine(Bin, "TelneRa.exe"), "-auto -nv:2.0 upconfig.xml", log))
        {
            // The failed download shows 手动下载 at this spot of the window (Mono places it at 22,22).
            for (int i = 0; i < 60 && !updater.WaitForExit(1000); i++)
                Process.Start("xdotool", "mousemove 224 488 click 1").WaitForExit();
            Assert.True(updater.HasExited);
            Assert.Equal(0, updater.ExitCode);
        }
        // Manual download opens the config's HelpUrl through the IExplore.exe stub, and the
        // updater then exits with 0.
        Assert.Equal("IExplore.exe http://127.0.0.1:8731/help.html", File.ReadAllText(log).Trim());
    }

    [Fact]
    public void ArgumentsAndConfigAreRead()
    {
        // missing.xml does not exist, yet the sample's values are read, so the default-named file
        // in the working directory is used instead.
        File.Copy(SampleConfig, Constant.UPCONFIG_FILENAME);
        UpConfig.Instance.InitByArgs(new[] { "-auto", "-main=1234,5678", "-cv:1.2.0.0", "-nv:2.0", "missing.xml" });
        var config = UpConfig.Instance;
        Assert.Equal(RunMode.automation, config.UpStyle);
        // -main=1234,5678 keeps only the part before the comma.
        Assert.Equal("1234", config.MainHandle);
        Assert.Equal("1.2.0.0", config.CurrentVersion);
        Assert.Equal("2.0", config.NewVersion);
        Assert.Equal("http://127.0.0.1:8731/", config.MainUrl);
        Assert.Equal("http://127.0.0.1:8731/help.html", config.HelpUrl);
        Assert.Equal("320500", config.XiaQu);
        Assert.Equal("STD", config.Type.ToUpper());
        Assert.Equal("AlvorioFrameworkClientHost", config.AllRealtionExe);

        // InitByArgs changes the singleton in place, so config sees the new mode.
        UpConfig.Instance.InitByArgs(new[] { "-autoRepair", SampleConfig });
        Assert.Equal(RunMode.autorepair, config.UpStyle);
    }

    [Fact]
    public void ConfigErrors()
    {
        // No config named and none in the working directory gives this ConfigException.
        Assert.Equal("配置文件错误，请确保配置文件存在", Assert.Throws<ConfigException>(() => UpConfig.Instance.InitByArgs(new[] { "-normal" })).Message);
        var xml = new XmlDocument();
        xml.Load(SampleConfig);
        xml.DocumentElement.RemoveChild(xml.SelectSingleNode("config/jurisdiction"));
        xml.Save("noSource.xml");
        Assert.Equal("升级来源不正确!", Assert.Throws<ConfigException>(() => UpConfig.Instance.InitByArgs(new[] { "noSource.xml" })).Message);
    }

    [Fact]
    public void CryptChecksMd5AndSha1()
    {
        File.WriteAllText("a.txt", "abc");
        // MD5 gives Base64 text; HashFile gives upper-case hex of SHA-1, 40 digits.
        Assert.Equal("kAFQmDzST7DWlj99KOF/cg==", Crypt.MD5("a.txt"));
        Assert.True(Crypt.CheckMd5("a.txt", "kAFQmDzST7DWlj99KOF/cg=="));
        Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", Crypt.HashFile("a.txt"));
        Assert.True(Crypt.CheckHashFile("a.txt", "A9993E364706816ABA3E25717850C26C9CD0D89D"));
        // A missing file gives false rather than an exception.
        Assert.False(Crypt.CheckHashFile("missing.txt", "A9993E364706816ABA3E25717850C26C9CD0D89D"));
    }

    [Fact]
    public void DownLoadToolTakesPackageWithRightHashAndRefusesWrongOne()
    {
        UpConfig.Instance.InitByArgs(new[] { SampleConfig });
        var package = Path.Combine(temp, "p.zip");
        File.WriteAllText(package, "abc");
        // The file already holds 'abc', whose hashes from CryptChecksMd5AndSha1 match, so both
        // modes accept it; a wrong hash gives false.
        Assert.True(new DownLoadTool().DownLoadPackage("http://127.0.0.1:8731/p.zip", package, "kAFQmDzST7DWlj99KOF/cg==", EncryptMode.MD5));
        Assert.True(new DownLoadTool().DownLoadPackage("http://127.0.0.1:8731/p.zip", package, "A9993E364706816ABA3E25717850C26C9CD0D89D", EncryptMode.Hash));
        Assert.False(new DownLoadTool().DownLoadPackage("http://127.0.0.1:8731/p.zip", package, "wrong", EncryptMode.MD5));
    }

    [Fact]
    public void CloseAllRelatedExeClosesCommaSeparatedPrograms()
    {
        // A copy of sleep under a name unique to this run, so closing by name reaches only it.
        var app = Path.Combine(temp, "related" + Environment.TickCount % 100000);
        File.Copy("/bin/sleep", app);
        Process.Start("chmod", "+x " + app).WaitForExit();
        using (var running = Process.Start(app, "60"))
        {
            // Comma-separated; the first name matches no process and does not stop the second from
            // being closed.
            UpConfig.Instance.AllRealtionExe = "NoSuchProgram," + Path.GetFileName(app);
            new CallCloseParentForm().CloseAllRealtionExe();
            Assert.True(running.WaitForExit(5000));
        }
    }
}
