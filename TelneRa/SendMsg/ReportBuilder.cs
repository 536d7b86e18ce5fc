using TelneRa.Bizlogic;
using System;
using System.Net.Sockets;
using System.Security;

namespace TelneRa.SendMsg
{
    /// <summary>
    /// 向升级服务器提交安装、下载失败、一键修复的结果（SOAP）。提交失败只记日志，不影响升级。
    /// </summary>
    public class ReportBuilder
    {
        public static void CommitReport(string action, string type, string message)
        {
            try
            {
                string data = string.Format("<{0}><appid>{1}</appid><type>{2}</type><message>{3}</message></{0}>",
                    action, SecurityElement.Escape(UpConfig.Instance.AppName), SecurityElement.Escape(type), SecurityElement.Escape(message));
                string error, head;
                using (Socket s = SocketTool.CreateSocketPost(UpConfig.Instance.MainUrl + "ReportService.asmx", out error, out head, action, SocketTool.CreateSoapWrap(null, data)))
                {
                    UpConfig.Instance.MyLogger.Info("提交报告：" + type + "，返回：" + SocketTool.getSoapBody(head, s));
                }
            }
            catch (Exception ex)
            {
                UpConfig.Instance.MyLogger.Error("提交报告失败：" + type, ex);
            }
        }
    }
}
