/*
 * Shows the updater window and drives one update run from the shared UpConfig singleton. Loading
 * reads the update list from a JSON file, picks the middle control by run mode, and in automation
 * mode either starts updating at once or begins a countdown. Starting an update takes the last
 * list item and swaps the bottom button for a status control. Closing asks for confirmation except
 * in normal mode.
 */
using TelneRa.Bizlogic;
using TelneRa.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace TelneRa
{
    public partial class frmMain : DSkin.Forms.DSkinForm
    {
        public string WorkingStatus = "";
        private DSkin.Controls.DSkinUserControl middleControl;

        /// <summary>
        /// Seconds shown on the button during the automation countdown; ticks show 5 down to 0, and
        /// the tick that drops it to -1 starts the update.
        /// </summary>
        private int countDown = 5;

        public frmMain()
        {
            InitializeComponent();
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            InitFrm();

        }

        private void InitFrm()
        {
            this.Text = UpConfig.Instance.Title;
            // The update list is read only when a new version is set; otherwise UpdateItems keeps
            // whatever it already held.
            if (!string.IsNullOrEmpty(UpConfig.Instance.NewVersion))
            {
                string json = System.IO.File.ReadAllText(UpConfig.Instance.VersionTxtPath, Encoding.UTF8);
                UpConfig.Instance.UpdateItems = JsonConvert.DeserializeObject<List<UpdateItem>>(json);
            }

            lblCurVersion.Text = string.Format("{0}当前版本号", UpConfig.Instance.AppName);

            dSkinToolTip.SetToolTip(lblCurVersion, lblCurVersion.Text);

            if (UpConfig.Instance.UpStyle == RunMode.autorepair)
            {
                this.btnUpdate.Visible = false;
                middleControl = new ucRepair();
            }
            else
            {
                middleControl = new ucMain();
            }
            this.pnlMiddle.Controls.Add(middleControl);
            //如果模式为静默或者运行模式是普通模式
            if (UpConfig.Instance.UpStyle == RunMode.automation || UpConfig.Instance.UpStyle == RunMode.normal)
            {
                // With no updates the button becomes a plain confirm, and clicking it exits the
                // process through btnUpdate_Click.
                if (UpConfig.Instance.UpdateItems.Count == 0)
                {
                    ControlBox = true;
                    btnUpdate.Text = "确定";
                    lblTip.Text = "暂无可用的更新,您的系统已经是最新的版本";
                }
                else if (UpConfig.Instance.UpStyle == RunMode.automation)
                {
                    //静默模式
                    UpConfig.Instance.SlientUpdate = UpConfig.Instance.UpdateItems[UpConfig.Instance.UpdateItems.Count - 1].isimportant != "1";
                    // The update runs silently only when the newest item's isimportant is not "1";
                    // important updates show the countdown instead.
                    if (UpConfig.Instance.SlientUpdate)
                    {
                        btnUpdate_Click(null, null);
                    }
                    else
                    {
                        timeBtnOK.Enabled = true;
                    }

                }
            }

            if (UpConfig.Instance.UpStyle == RunMode.normal)
            {
                ControlBox = true;
            }

        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            timeBtnOK.Stop();
            // Clearing the bottom panel removes the button, so a second click cannot start the
            // update twice.
            this.pnlBottom.Controls.Clear();
            if (UpConfig.Instance.UpdateItems.Count == 0)
            {
                Environment.Exit(0);
                return;
            }
            // The last list entry is the one applied, the same item InitFrm checks for importance.
            UpConfig.Instance.updateItem = UpConfig.Instance.UpdateItems[UpConfig.Instance.UpdateItems.Count - 1];
            middleControl = new ucStatus();
            this.pnlBottom.Controls.Add(middleControl);
        }

        private void timeBtnOK_Tick(object sender, EventArgs e)
        {
            this.Invoke(new EventHandler(delegate
           {
               this.btnUpdate.Text = "确定(" + countDown.ToString() + ")";
           }));
            countDown--;

            if (countDown == -1)
            {
                btnUpdate_Click(null, null);
            }
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (UpConfig.Instance.UpStyle == RunMode.normal)
            {
                return;
            }
            if (MsgBox.ShowQuestionOKCancel("软件正在更新中,现在取消可能会造成程序损坏,确认取消吗"))
            {
                Environment.Exit(0);
            }
            else
            {
                e.Cancel = true;
            }
        }
    }
}
