namespace TelneRa
{
	partial class frmMain
	{
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		/// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region Windows 窗体设计器生成的代码

		/// <summary>
		/// 设计器支持所需的方法 - 不要
		/// 使用代码编辑器修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.timeBtnOK = new System.Windows.Forms.Timer(this.components);
            this.pnlBottom = new DSkin.Controls.DSkinPanel();
            this.btnUpdate = new DSkin.Controls.DSkinButton();
            this.pnlMiddle = new DSkin.Controls.DSkinPanel();
            this.dSkinToolTip = new DSkin.Controls.DSkinToolTip(this.components);
            this.lblTip = new DSkin.Controls.DSkinLabel();
            this.lblCurVersion = new DSkin.Controls.DSkinLabel();
            this.pnlBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // timeBtnOK
            // 
            this.timeBtnOK.Interval = 1000;
            this.timeBtnOK.Tick += new System.EventHandler(this.timeBtnOK_Tick);
            // 
            // pnlBottom
            // 
            this.pnlBottom.BackColor = System.Drawing.Color.Transparent;
            this.pnlBottom.Controls.Add(this.btnUpdate);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 403);
            this.pnlBottom.Margin = new System.Windows.Forms.Padding(0);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlBottom.RightBottom")));
            this.pnlBottom.Size = new System.Drawing.Size(411, 85);
            this.pnlBottom.TabIndex = 0;
            // 
            // btnUpdate
            // 
            this.btnUpdate.AdaptImage = true;
            this.btnUpdate.BaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(250)))));
            this.btnUpdate.ButtonBorderColor = System.Drawing.Color.Transparent;
            this.btnUpdate.ButtonBorderWidth = 1;
            this.btnUpdate.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnUpdate.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnUpdate.Font = new System.Drawing.Font("Microsoft YaHei", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btnUpdate.ForeColor = System.Drawing.Color.White;
            this.btnUpdate.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(72)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.btnUpdate.HoverImage = null;
            this.btnUpdate.Location = new System.Drawing.Point(40, 14);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.NormalImage = null;
            this.btnUpdate.PressColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(250)))));
            this.btnUpdate.PressedImage = null;
            this.btnUpdate.Radius = 8;
            this.btnUpdate.ShowButtonBorder = true;
            this.btnUpdate.Size = new System.Drawing.Size(328, 42);
            this.btnUpdate.TabIndex = 155;
            this.btnUpdate.Text = "立即更新";
            this.btnUpdate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnUpdate.TextPadding = 0;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // pnlMiddle
            // 
            this.pnlMiddle.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pnlMiddle.BackColor = System.Drawing.Color.Transparent;
            this.pnlMiddle.Location = new System.Drawing.Point(40, 275);
            this.pnlMiddle.Margin = new System.Windows.Forms.Padding(0);
            this.pnlMiddle.Name = "pnlMiddle";
            this.pnlMiddle.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlMiddle.RightBottom")));
            this.pnlMiddle.Size = new System.Drawing.Size(328, 129);
            this.pnlMiddle.TabIndex = 3;
            // 
            // dSkinToolTip
            // 
            this.dSkinToolTip.AutoPopDelay = 5000;
            this.dSkinToolTip.InitialDelay = 500;
            this.dSkinToolTip.OwnerDraw = true;
            this.dSkinToolTip.ReshowDelay = 800;
            this.dSkinToolTip.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // lblTip
            // 
            this.lblTip.AutoEllipsis = true;
            this.lblTip.AutoSize = false;
            this.lblTip.Font = new System.Drawing.Font("Microsoft YaHei", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblTip.Location = new System.Drawing.Point(142, 199);
            this.lblTip.Name = "lblTip";
            this.lblTip.Size = new System.Drawing.Size(132, 35);
            this.lblTip.TabIndex = 4;
            this.lblTip.Text = "软件升级";
            this.lblTip.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblCurVersion
            // 
            this.lblCurVersion.AutoEllipsis = true;
            this.lblCurVersion.AutoSize = false;
            this.lblCurVersion.Font = new System.Drawing.Font("Microsoft YaHei", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblCurVersion.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(93)))), ((int)(((byte)(93)))), ((int)(((byte)(93)))));
            this.lblCurVersion.Location = new System.Drawing.Point(40, 250);
            this.lblCurVersion.Name = "lblCurVersion";
            this.lblCurVersion.Size = new System.Drawing.Size(328, 19);
            this.lblCurVersion.TabIndex = 5;
            // 
            // frmMain
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = global::TelneRa.Properties.Resources.background;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.BorderColor = System.Drawing.Color.Empty;
            this.CanResize = false;
            this.CaptionFont = new System.Drawing.Font("Microsoft YaHei", 10F);
            this.CaptionHeight = 4;
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(411, 488);
            this.ControlBox = false;
            this.Controls.Add(this.lblCurVersion);
            this.Controls.Add(this.lblTip);
            this.Controls.Add(this.pnlMiddle);
            this.Controls.Add(this.pnlBottom);
            this.DrawIcon = false;
            this.ForeColor = System.Drawing.Color.Black;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMain";
            this.Padding = new System.Windows.Forms.Padding(-4);
            this.Radius = 18;
            this.ShadowColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(89)))), ((int)(((byte)(89)))));
            this.ShowIcon = false;
            this.ShowShadow = true;
            this.ShowSystemButtons = false;
            this.Text = "更新客户端";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.pnlBottom.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion

        private DSkin.Controls.DSkinPanel pnlBottom;
        private DSkin.Controls.DSkinButton btnUpdate;
        private DSkin.Controls.DSkinPanel pnlMiddle;
        private DSkin.Controls.DSkinToolTip dSkinToolTip;
        private System.Windows.Forms.Timer timeBtnOK;
        private DSkin.Controls.DSkinLabel lblTip;
        private DSkin.Controls.DSkinLabel lblCurVersion;
    }
}
