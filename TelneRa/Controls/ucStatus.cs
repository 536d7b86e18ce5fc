/*
 * Runs the update from a user control. When the control loads, it builds the package path and URL,
 * then uses a background STA thread. That thread closes the calling program's window if a handle
 * is configured, downloads the package with one retry, starts it elevated and exits. Download
 * percentages go straight into the progress bar. Every UI change goes through Invoke, and any
 * failure switches the control to an error state that shows the manual download button.
 */
using TelneRa.Bizlogic;
using TelneRa.SendMsg;
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace TelneRa.Controls
{
	public class ucStatus : DSkin.Controls.DSkinUserControl
	{
		/// <summary>
		/// 检查新版本所占比例
		/// </summary>
		private static int CHECK_PERCENT = 15;
		/// <summary>
		/// 文件下载，所占比例
		/// </summary>
		private static int DOWNLOAD_PERCENT = 75;
		/// <summary>
		/// 文件复制占比例
		/// </summary>
		private static int COPY_PERCENT = 10;

		/// <summary>
		/// 下载更新包的本地路径
		/// </summary>
		private string packageName;
		/// <summary>
		/// Package URL, built as {MainUrl}{XiaQu}/{TYPE}/{rowguid}.zip with Type in upper case.
		/// </summary>
		private string strUrl_Pref;

		private System.ComponentModel.IContainer components = null;
		private DSkin.Controls.DSkinProgressBar progressBar;
		private DSkin.Controls.DSkinLabel lblProgressMsg;
		private DSkin.Controls.DSkinLabel lblProgressValue;
		private DSkin.Controls.DSkinLabel lblPercent;
		private DSkin.Controls.DSkinButton btnManual;

		/// <summary>
		/// 构造方法
		/// </summary>
		public ucStatus()
		{
			this.packageName = "";
			this.strUrl_Pref = "";
			this.InitializeComponent();
		}

		private void ucStatus_Load(object sender, System.EventArgs e)
		{
			DoJob();
		}
		public void DoJob()
		{
			// 15 + 75 + 10 = 100, so percentage values from the download map one-to-one onto the
			// bar.
			this.progressBar.Maximum = CHECK_PERCENT + DOWNLOAD_PERCENT + COPY_PERCENT;
			this.UpdateProcessInfo("正在校验更新包，请耐心等待升级完成。",0);
			// The package is saved as StartupPath\down\{AppName}{version}.exe; an existing file at
			// that path lets the download resume or be skipped.
			this.packageName = System.Windows.Forms.Application.StartupPath + @"\down\" + UpConfig.Instance.AppName + UpConfig.Instance.updateItem.version + ".exe";
			this.strUrl_Pref = string.Format("{0}{1}/{2}/{3}.zip", UpConfig.Instance.MainUrl, UpConfig.Instance.XiaQu, UpConfig.Instance.Type.ToUpper(), UpConfig.Instance.updateItem.rowguid);
			// A background thread does not keep the process alive, and the worker reaches the
			// controls only through Invoke.
			Thread threadSend = new Thread(this.mainThread)
			{
				IsBackground = true
			};
			threadSend.SetApartmentState(ApartmentState.STA);
			threadSend.Start();
		}

		/// <summary>
		/// 在此处新开发一个线程，一可以避免主界面卡死，二是因为另一个线程才能正确显示进度条
		/// </summary>
		private void mainThread()
		{
			try
			{
				//增加代理通知，将要下载更新包了。先试试能不能关闭主程序
				if (!string.IsNullOrEmpty(UpConfig.Instance.MainHandle))
				{
					CallCloseParentForm ccpf = new CallCloseParentForm();
					ccpf.CloseCaller();
				}
				DownLoadTool dlTool = new DownLoadTool();
				dlTool.OnProgressChanged += this.UpdateProcessInfo;
				if (!dlTool.DownLoadPackage(strUrl_Pref, packageName, UpConfig.Instance.updateItem.md5, EncryptMode.MD5))
				{
					UpConfig.Instance.MyLogger.Warn(string.Format("更新包下载失败，正在切换下载您来源。地址为:" + "{0}", strUrl_Pref));
					// The retry uses the same URL; a second failure shows the error state and
					// stops.
					if (!dlTool.DownLoadPackage(strUrl_Pref, packageName, UpConfig.Instance.updateItem.md5, EncryptMode.MD5))
					{
						UpConfig.Instance.MyLogger.Warn(string.Format("更新包下载失败，正在切换下载您来源。地址为:" + "{0}", strUrl_Pref));
						this.ErrorDeal(string.Format("文件下载失败：{0}", strUrl_Pref));
						return;
					}
				}				
				this.UpdateProcessInfo("安装更新包，请稍后重试...", this.progressBar.Maximum);
				Thread.Sleep(1000);

				System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo();
				processStartInfo.Verb = "runas";//以管理员身份启动
				processStartInfo.FileName = packageName;

				bool bneedkill = false;
				if (UpConfig.Instance.SlientUpdate)
				{
					// In silent mode the installer gets /qn and this thread waits for it to exit;
					// otherwise the installer is started and not waited on.
					processStartInfo.Arguments = "/qn";
					bneedkill = true;
				}
				System.Diagnostics.Process process = System.Diagnostics.Process.Start(processStartInfo);
				if (bneedkill)
				{
					int i = this.progressBar.Minimum;
					// While the installer runs, the bar moves up one step every 100 ms and holds
					// at 99 until the installer exits.
					while (process != null && !process.HasExited)
					{
						if (i < 99)
						{
							i++;
						}
						this.UpdateProcessInfo("更新安装进展顺利", i);
						Thread.Sleep(100);
						Application.DoEvents();
					}
					this.UpdateProcessInfo("恭喜您！更新安装完成", this.progressBar.Maximum);
				}
				ReportBuilder.CommitReport("SetupSuccess", "SetupSuccess", UpConfig.Instance.updateItem.version);

				Thread.Sleep(1000);
				this.LaunchTBTool();
				// Ends the whole updater once the success report is committed and the optional
				// tool launch is done.
				Environment.Exit(0);
			}
			catch (Exception ex)
			{
				UpConfig.Instance.MyLogger.Warn(string.Format("更新包下载失败，正在切换下载您来源。地址为:" + "{0}文件下载失败/{1}", strUrl_Pref, packageName), ex);
				this.ErrorDeal(string.Format("文件下载失败：{0}文件下载失败原因：{1}", strUrl_Pref, ex.Message));
			}
		}

		private void LaunchTBTool()
		{
			//工具启动：如果是静默升级，则自动启动TB工具
			if (!UpConfig.Instance.SlientUpdate)
			{
				return;
			}
			string exePath = System.IO.Path.Combine(Application.StartupPath, "tools" + "\\" + UpConfig.Instance.StartUpExe);
			if (!System.IO.File.Exists(exePath))
			{
				return;
			}
			System.Diagnostics.Process process = new System.Diagnostics.Process();
			System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
			startInfo.Verb = "runas";
			startInfo.FileName = exePath;
			process.StartInfo = startInfo;
			process.Start();
		}

		/// <summary>
		/// 更新界面进度条，跨线程
		/// </summary>
		/// <param name="tips">进度条前的文字。</param>
		/// <param name="val">进度显示</param>
		private void UpdateProcessInfo(string tips, int val)
		{
			//	进度值大于最大值时不更新
			if (val > this.progressBar.Maximum)
			{
				return;
			}
			this.Invoke(new EventHandler(delegate { this.lblProgressMsg.Text = tips; this.lblProgressValue.Text = val.ToString("0"); this.progressBar.Value = val; }));
		}

		/// <summary>
		/// 界面显示错误
		/// </summary>
		private void ShowErrorStatus()
		{
			this.Invoke(new EventHandler(delegate { this.lblProgressValue.Text = "更新失败"; this.lblPercent.Visible = false; this.lblProgressMsg.Visible = false; this.progressBar.Visible = true; this.btnManual.Visible = true; }));
		}

		/// <summary>
		/// 错误处理
		/// </summary>
		/// <param name="msg"></param>
		private void ErrorDeal(string msg)
		{
			// Shows the error state before passing the message to ReportBuilder under
			// "SetupSuccess" and "DownLoadFail".
			this.ShowErrorStatus();
			ReportBuilder.CommitReport("SetupSuccess",
				"DownLoadFail",
				msg);
		}

		void btnManual_Click(object sender, EventArgs e)
		{
			// Opens the help URL in a browser and then exits the updater.
			DownLoadTool.DownLoadByAlvorioBQ(UpConfig.Instance.HelpUrl);

		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout; the manual button starts hidden, and Load is wired to start DoJob.
		/// </summary>
		private void InitializeComponent()
		{
			this.progressBar = new DSkin.Controls.DSkinProgressBar();
			this.lblProgressMsg = new DSkin.Controls.DSkinLabel();
			this.lblProgressValue = new DSkin.Controls.DSkinLabel();
			this.lblPercent = new DSkin.Controls.DSkinLabel();
			this.btnManual = new DSkin.Controls.DSkinButton();
			this.SuspendLayout();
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
			this.progressBar.Location = new System.Drawing.Point(31, 32);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(350, 10);
			this.progressBar.TabIndex = 39;
			this.progressBar.Text = "";
			this.progressBar.Value = 50;
			// 
			// lblProgressMsg
			// 
			this.lblProgressMsg.AutoEllipsis = true;
			this.lblProgressMsg.AutoSize = false;
			this.lblProgressMsg.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.lblProgressMsg.ForeColor = System.Drawing.Color.Black;
			this.lblProgressMsg.Location = new System.Drawing.Point(72, 0);
			this.lblProgressMsg.Name = "lblProgressMsg";
			this.lblProgressMsg.Size = new System.Drawing.Size(268, 25);
			this.lblProgressMsg.TabIndex = 38;
			this.lblProgressMsg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblProgressValue
			// 
			this.lblProgressValue.AutoSize = false;
			this.lblProgressValue.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.lblProgressValue.ForeColor = System.Drawing.Color.Black;
			this.lblProgressValue.Location = new System.Drawing.Point(18, 3);
			this.lblProgressValue.Name = "lblProgressValue";
			this.lblProgressValue.Size = new System.Drawing.Size(32, 21);
			this.lblProgressValue.TabIndex = 40;
			this.lblProgressValue.Text = "0";
			this.lblProgressValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblPercent
			// 
			this.lblPercent.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.lblPercent.ForeColor = System.Drawing.Color.Black;
			this.lblPercent.Location = new System.Drawing.Point(50, 3);
			this.lblPercent.Name = "lblPercent";
			this.lblPercent.Size = new System.Drawing.Size(18, 21);
			this.lblPercent.TabIndex = 41;
			this.lblPercent.Text = "%";
			this.lblPercent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
			this.btnManual.Location = new System.Drawing.Point(165, 49);
			this.btnManual.Name = "btnManual";
			this.btnManual.NormalImage = null;
			this.btnManual.PressColor = System.Drawing.Color.FromArgb(13, 94, 250);
			this.btnManual.PressedImage = null;
			this.btnManual.Radius = 2;
			this.btnManual.ShowButtonBorder = true;
			this.btnManual.Size = new System.Drawing.Size(82, 32);
			this.btnManual.TabIndex = 156;
			this.btnManual.Text = "手动下载";
			this.btnManual.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnManual.TextPadding = 0;
			this.btnManual.Visible = false;
			this.btnManual.Click += new System.EventHandler(this.btnManual_Click);
			// 
			// ucStatus
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.btnManual);
			this.Controls.Add(this.lblPercent);
			this.Controls.Add(this.lblProgressValue);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.lblProgressMsg);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "ucStatus";
			this.Size = new System.Drawing.Size(411, 85);
			this.Load += new System.EventHandler(this.ucStatus_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

	}
}
