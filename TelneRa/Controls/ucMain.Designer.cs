namespace TelneRa.Controls
{
    partial class ucMain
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

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlState = new DSkin.Controls.DSkinPanel();
            this.lblTip = new DSkin.Controls.DSkinLabel();
            this.SuspendLayout();
            // 
            // pnlState
            // 
            this.pnlState.BackColor = System.Drawing.Color.Transparent;
            this.pnlState.FillColor = System.Drawing.Color.Transparent;
            this.pnlState.Location = new System.Drawing.Point(0, 0);
            this.pnlState.Margin = new System.Windows.Forms.Padding(0);
            this.pnlState.Name = "pnlState";
            this.pnlState.RightBottom = null;
            this.pnlState.Size = new System.Drawing.Size(83, 74);
            this.pnlState.TabIndex = 0;
            // 
            // lblTip
            // 
            this.lblTip.AutoEllipsis = true;
            this.lblTip.AutoSize = false;
            this.lblTip.Font = new System.Drawing.Font("Microsoft YaHei", 12F);
            this.lblTip.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(93)))), ((int)(((byte)(93)))), ((int)(((byte)(93)))));
            this.lblTip.Location = new System.Drawing.Point(0, 52);
            this.lblTip.Name = "lblTip";
            this.lblTip.Size = new System.Drawing.Size(328, 25);
            this.lblTip.TabIndex = 4;
            this.lblTip.Text = "为了尽快修复Bug,升级过程会关闭您的文件";
            this.lblTip.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ucMain
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.lblTip);
            this.Controls.Add(this.pnlState);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "ucMain";
            this.Size = new System.Drawing.Size(328, 129);
            this.ResumeLayout(false);

        }

        #endregion

        private DSkin.Controls.DSkinPanel pnlState;
        private DSkin.Controls.DSkinLabel lblTip;

    }
}
