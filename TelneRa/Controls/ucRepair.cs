/*
 * A user control that repairs the local install: it runs a file check, downloads each reported
 * file into a folder named after the current version, moves that folder's contents over the
 * directory that holds the check config file, then checks again. The check and the first progress
 * update run on the UI thread during Load; the downloads, moves and restart run on one background
 * thread that pushes progress and error states back through Invoke. On success the control starts
 * the configured startup exe and ends the process; on failure it shows the manual-handling button,
 * whose click also ends the process.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Windows.Forms;

namespace TelneRa.Controls
{
    public class ucRepair : DSkin.Controls.DSkinUserControl
    {
        /// <summary>
        /// Shares of the progress bar for the check, download and copy phases; DoJob sets Maximum
        /// to their sum, 100, so each value shown is a percentage.
        /// </summary>
        private static int CHECK_PERCENT = 15;
        private static int DOWNLOAD_PERCENT = 75;
        private static int COPY_PERCENT = 10;

        private System.ComponentModel.IContainer components = null;
        private DSkin.Controls.DSkinButton btnManual;
        private DSkin.Controls.DSkinLabel lblPercent;
        private DSkin.Controls.DSkinProgressBar progressBar;
        private DSkin.Controls.DSkinLabel lblProgressMsg;
        private DSkin.Controls.DSkinLabel lblProgressValue;

        public ucRepair()
        {
            //这个调用是Windows窗体设计器所必需的。
            InitializeComponent();
            //在 InitializeComponent() 调用之后添加任何初始化

        }

        /// <summary>
        /// DoJob's first Verify call runs here on the UI thread, so the control stays unresponsive
        /// until the check returns; only the later work is moved to a thread.
        /// </summary>
        private void ucRepair_Load(object sender, EventArgs e)
        {
            //进度条处理
            this.DoJob();
        }

        //实现控件上的某些业务逻辑
        public void DoJob()
        {
            //进度条总长
            this.progressBar.Maximum = CHECK_PERCENT + DOWNLOAD_PERCENT + COPY_PERCENT;
            //第一步：更新进度信息
            this.UpdateProcessInfo("文件完整性验证中...", 5);
            //验证
            Dictionary<string, string> rtn = TelneRa.Bizlogic.RepairFile.Verify();
            // Each entry maps a relative local path to the value the download is checked against.
            // An empty result skips the loop; with no version folder the move is skipped too and the
            // second check decides.
            UpConfig.Instance.MyLogger.Info("文件验证结果，需要下载:" + rtn.Count.ToString());

            //另起线程，下载所有文件，文件完整后退出本应用
            Thread bw = new Thread(() =>
            {
                // Any exception not handled inside this block lands in the catch below, which
                // shows the error state instead of letting the thread die silently.
                try
                {
                    //更新进度信息
                    this.UpdateProcessInfo(string.Format("开始下载{0}个文件...", rtn.Count), 10);
                    //尝试自动关闭所有相关应用
                    new TelneRa.Bizlogic.CallCloseParentForm().CloseCaller();
                    //等待1.5s
                    Thread.Sleep(1500);

                    //下载到本地
                    int i = 0;
                    // Downloads go into a staging folder named after the current version, under
                    // the startup directory, and are moved into place only after all downloads
                    // finish.
                    string savePath = Application.StartupPath + "\\" + UpConfig.Instance.CurrentVersion;
                    //下载地址的前缀
                    string downPath = UpConfig.Instance.MainUrl + "/ClientRepair" +
                                    UpConfig.Instance.XiaQu + "/" + UpConfig.Instance.Type.ToUpper() + "/" +
                                    UpConfig.Instance.CurrentVersion + "/";
                    //多个文件下载
                    TelneRa.Bizlogic.DownLoadTool down = new TelneRa.Bizlogic.DownLoadTool();
                    //循环下载
                    foreach (KeyValuePair<string, string> item in rtn)
                    {
                        UpConfig.Instance.MyLogger.Info(string.Format("本地文件：{0}，MD5或文件大小不匹配，服务器需要下载的文件：{1}", item.Key, item.Value));

                        i++;
                        // Integer division happens before the check share is added: with 4 files,
                        // file 1 gives 1*75/4 = 18, plus 15 = 33, and file 4 gives 75 + 15 = 90,
                        // the start of the copy phase.
                        int p = (i * DOWNLOAD_PERCENT / rtn.Count) + CHECK_PERCENT;
                        // Backslashes in the relative path become forward slashes so the key can
                        // be appended to the URL prefix.
                        string url = downPath + item.Key.Replace("\\", "/");
                        this.UpdateProcessInfo(string.Format("正在下载文件[{0}]", item.Key), p);
                        string file = savePath + "\\" + item.Key;

                        //下载独立文件；如果MD5验证不同过则重新下载
                        if (!down.DownLoadPackage(url, file, item.Value, EncryptMode.Hash))
                        {
                            //重新下载一遍吧 因为可能网络环境不好，不稳定
                            UpConfig.Instance.MyLogger.Warn(string.Format("文件{0}下载不成功；下载到[{1}]", url, file));

                            // The result of this second attempt is ignored; a file that still
                            // fails is caught by the second Verify call after the move.
                            down.DownLoadPackage(url, file, item.Value, EncryptMode.Hash);
                        }
                    }
                    //更新进度信息
                    this.UpdateProcessInfo(string.Format("正在拷贝文件..."), CHECK_PERCENT + DOWNLOAD_PERCENT);

                    //拷贝本地文件到当前exe目录
                    try
                    {
                        // Only runs if the staging folder exists; the target is the folder of the
                        // check config file, not necessarily the startup directory.
                        if (Directory.Exists(savePath)) this.CopyDir(savePath, Path.GetDirectoryName(UpConfig.Instance.CheckXmlConfigName));
                    }
                    catch
                    {
                        //拷贝失败自动关闭所有相关应用
                        new TelneRa.Bizlogic.CallCloseParentForm().CloseAllRealtionExe();
                        // Retry after closing related exes; entries already moved by the first
                        // attempt are gone from the staging folder, so this pass moves only what
                        // is left.
                        try
                        {
                            //再次拷贝
                            this.CopyDir(savePath, Path.GetDirectoryName(UpConfig.Instance.CheckXmlConfigName));
                        }
                        catch (Exception ex)
                        {
                            UpConfig.Instance.MyLogger.Warn("下载文件拷贝不成功", ex);
                            this.ErrorDeal(string.Format("请关闭所有关联应用后，重新打开一键修复，错误代码[{0}]", ex.Message));
                            // Returning here ends the thread without exiting, leaving the error
                            // state and manual button on screen.
                            return;
                        }
                    }
                    //再次检验
                    rtn = TelneRa.Bizlogic.RepairFile.Verify();
                    // Any entry still reported after the move means the repair failed, even if
                    // every download call appeared to succeed.
                    if (rtn.Count > 0)
                    {
                        UpConfig.Instance.MyLogger.Warn("下载文件拷贝不成功");
                        this.ErrorDeal(UpConfig.Instance.CurrentVersion + "重新下载文件仍验证不通过，请重新一键修复");
                        return;
                    }
                    //日志 Begin
                    TelneRa.SendMsg.ReportBuilder.CommitReport("oneclickrepair", "oneclickrepair", UpConfig.Instance.CurrentVersion);
                    //Log End
                    //更新进度信息
                    this.UpdateProcessInfo(string.Format("文件下载完成，请重新执行TelneRa.exe自动更新程序..."), this.progressBar.Maximum);

                    Thread.Sleep(1000);
                    //启动前面的exe，即：自动更新的exe
                    string cmd = Path.GetDirectoryName(UpConfig.Instance.CheckXmlConfigName) + "\\" + UpConfig.Instance.StartUpExe;
                    // The updater is started only if the file exists; either way the process exits
                    // below.
                    if (File.Exists(cmd)) System.Diagnostics.Process.Start(cmd);

                    Thread.Sleep(1000);
                    // Ends the whole process, including the UI thread, rather than just this
                    // worker.
                    Environment.Exit(0);
                }
                catch (Exception ex)
                {
                    UpConfig.Instance.MyLogger.Warn("下载文件拷贝不成功", ex);
                    this.ErrorDeal(string.Format("请关闭所有关联应用后，重新打开一键修复，错误代码[{0}]", ex.Message));
                }
            });
            // A background thread does not keep the process alive if the window is closed
            // mid-repair; STA is set before Start, as it must be.
            bw.IsBackground = true;
            bw.SetApartmentState(ApartmentState.STA);
            bw.Start();
        }

        /// <summary>
        /// 更新进度提示及进度信息
        /// </summary>
        /// <param name="tips"></param>
        /// <param name="val"></param>
        private void UpdateProcessInfo(string tips, int val)
        {
            // Values above Maximum are dropped entirely, so neither the message nor the number
            // changes for such a call.
            if (val > this.progressBar.Maximum) return;
            // Invoke blocks the calling worker thread until the UI thread has applied the new text
            // and value.
            this.Invoke(new EventHandler(delegate
            {
                this.lblProgressMsg.Text = tips;
                this.lblProgressValue.Text = val.ToString();
                this.progressBar.Value = val;
            }));
        }

        //错误
        private void ShowErrorStatus()
        {
            // Switches the control to its failure look: the percent label becomes a cross, the
            // message labels hide and the manual button appears.
            this.Invoke(new EventHandler(delegate
            {
                this.lblPercent.Text = "×";
                this.lblProgressValue.Visible = false;
                this.lblProgressMsg.Visible = false;
                this.progressBar.Visible = true;
                this.btnManual.Visible = true;
            }));
        }

        //错误提示
        private void ErrorDeal(string msg)
        {
            //错误
            this.ShowErrorStatus();
            //日志
            TelneRa.SendMsg.ReportBuilder.CommitReport("oneclickrepair", "oneclickrepair", msg);
        }

        /// <summary>
        /// 拷贝文件夹(文件夹上所有文件都进行拷贝)
        /// </summary>
        /// <param name="srcPath"></param>
        /// <param name="destPath"></param>
        public void CopyDir(string srcPath, string destPath)
        {
            // Moves rather than copies: each file is moved into destPath, replacing any file of
            // the same name, and subfolders are created and recursed into, so the source tree is
            // left as empty folders.
            DirectoryInfo dir = new DirectoryInfo(srcPath);//源文件夹
            FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();  //地址
            foreach (FileSystemInfo fsinfo in fileinfo)  //当前文件夹中所有信息 进行判断
            {
                try
                {
                    if (fsinfo is DirectoryInfo)     //判断是否为文件夹
                    {
                        if (!Directory.Exists(destPath + "\\" + fsinfo.Name))     //判断新文件夹在文件中是否存在，不存在就创建
                        {
                            Directory.CreateDirectory(destPath + "\\" + fsinfo.Name);
                        }
                        //递归拷贝 文件夹中的所有文件
                        this.CopyDir(fsinfo.FullName, destPath + "\\" + fsinfo.Name);
                    }
                    else
                    {
                        //先删除
                        if (File.Exists(destPath + "\\" + fsinfo.Name))
                        {
                            File.Delete(destPath + "\\" + fsinfo.Name);
                        }
                        //再拷贝
                        File.Move(fsinfo.FullName, destPath + "\\" + fsinfo.Name);
                    }
                }
                catch (Exception ex)
                {
                    // The first failing entry is logged and the exception rethrown, stopping the
                    // walk; entries already moved stay in the destination.
                    UpConfig.Instance.MyLogger.Error("CopyDir失败：" + fsinfo.FullName, ex);
                    throw ex;
                }

            }
        }


        private void btnManual_Click(object sender, EventArgs e)
        {
            // Passes the configured help URL to the tool's static method and then ends the
            // process, whatever that call did.
            string url = UpConfig.Instance.HelpUrl;
            TelneRa.Bizlogic.DownLoadTool.DownLoadByAlvorioBQ(url);
            Environment.Exit(0);
        }

        /// <summary>
        /// Disposes the designer container, if one was created, before the base class releases the
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the button starts hidden until ShowErrorStatus reveals it, and the
        /// bar's initial value of 50 is overwritten by the first progress update.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnManual = new DSkin.Controls.DSkinButton();
            this.lblPercent = new DSkin.Controls.DSkinLabel();
            this.progressBar = new DSkin.Controls.DSkinProgressBar();
            this.lblProgressMsg = new DSkin.Controls.DSkinLabel();
            this.lblProgressValue = new DSkin.Controls.DSkinLabel();
            this.SuspendLayout();
            // 
            // btnManual
            // 
            this.btnManual.AdaptImage = true;
            this.btnManual.BaseColor = System.Drawing.Color.FromArgb(13, 94, 250);
            this.btnManual.ButtonBorderColor = System.Drawing.Color.Transparent;
            this.btnManual.ButtonBorderWidth = 1;
            this.btnManual.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnManual.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnManual.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btnManual.ForeColor = System.Drawing.Color.White;
            this.btnManual.HoverColor = System.Drawing.Color.FromArgb(72, 128, 255);
            this.btnManual.HoverImage = null;
            this.btnManual.Location = new System.Drawing.Point(123, 97);
            this.btnManual.Name = "btnManual";
            this.btnManual.NormalImage = null;
            this.btnManual.PressColor = System.Drawing.Color.FromArgb(13, 94, 250);
            this.btnManual.PressedImage = null;
            this.btnManual.Radius = 2;
            this.btnManual.ShowButtonBorder = true;
            this.btnManual.Size = new System.Drawing.Size(82, 32);
            this.btnManual.TabIndex = 156;
            this.btnManual.Text = "手动处理";
            this.btnManual.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnManual.TextPadding = 0;
            this.btnManual.Visible = false;
            this.btnManual.Click += new System.EventHandler(this.btnManual_Click);
            // 
            // lblPercent
            // 
            this.lblPercent.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblPercent.ForeColor = System.Drawing.Color.Black;
            this.lblPercent.Location = new System.Drawing.Point(25, 28);
            this.lblPercent.Name = "lblPercent";
            this.lblPercent.Size = new System.Drawing.Size(20, 24);
            this.lblPercent.TabIndex = 41;
            this.lblPercent.Text = "%";
            this.lblPercent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // progressBar
            // 
            this.progressBar.AutoSize = false;
            this.progressBar.BackColor = System.Drawing.Color.FromArgb(87, 138, 255);
            this.progressBar.DuiBackgroundRender.BorderColor = System.Drawing.Color.Transparent;
            this.progressBar.DuiBackgroundRender.Radius = 7;
            this.progressBar.DuiBackgroundRender.RenderBorders = true;
            this.progressBar.ForeColors = new System.Drawing.Color[] {
                System.Drawing.Color.FromArgb(89, 198, 255),
                System.Drawing.Color.FromArgb(108, 223, 253),
                System.Drawing.Color.FromArgb(134, 255, 251)};
            this.progressBar.ForeColorsAngle = 360F;
            this.progressBar.Location = new System.Drawing.Point(5, 66);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(320, 10);
            this.progressBar.TabIndex = 39;
            this.progressBar.Text = "progressBar";
            this.progressBar.Value = 50;
            // 
            // lblProgressMsg
            // 
            this.lblProgressMsg.AutoEllipsis = true;
            this.lblProgressMsg.AutoSize = false;
            this.lblProgressMsg.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblProgressMsg.ForeColor = System.Drawing.Color.Black;
            this.lblProgressMsg.Location = new System.Drawing.Point(45, 18);
            this.lblProgressMsg.Name = "lblProgressMsg";
            this.lblProgressMsg.Size = new System.Drawing.Size(280, 42);
            this.lblProgressMsg.TabIndex = 38;
            this.lblProgressMsg.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblProgressValue
            // 
            this.lblProgressValue.AutoSize = false;
            this.lblProgressValue.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblProgressValue.ForeColor = System.Drawing.Color.Black;
            this.lblProgressValue.Location = new System.Drawing.Point(-13, 28);
            this.lblProgressValue.Name = "lblProgressValue";
            this.lblProgressValue.Size = new System.Drawing.Size(40, 24);
            this.lblProgressValue.TabIndex = 40;
            this.lblProgressValue.Text = "0";
            this.lblProgressValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ucRepair
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.lblProgressValue);
            this.Controls.Add(this.btnManual);
            this.Controls.Add(this.lblPercent);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.lblProgressMsg);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ucRepair";
            this.Size = new System.Drawing.Size(328, 129);
            this.Load += new System.EventHandler(this.ucRepair_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }


    }
}
