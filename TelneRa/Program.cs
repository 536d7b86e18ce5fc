using TelneRa.Bizlogic;
using System;
using System.Windows.Forms;

namespace TelneRa
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                UpConfig.Instance.InitByArgs(args);
            }
            catch (ConfigException ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            //一键修复或已指定新版本时不查询更新包列表
            if (UpConfig.Instance.UpStyle != RunMode.autorepair && string.IsNullOrEmpty(UpConfig.Instance.NewVersion))
            {
                new NetSpeedHelper().GetPackageList();
            }
            Application.Run(new frmMain());
        }
    }
}
