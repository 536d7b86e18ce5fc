using System.Windows.Forms;

namespace TelneRa
{
    public class MsgBox
    {
        /// <summary>
        /// 询问框，点击确定返回true
        /// </summary>
        public static bool ShowQuestionOKCancel(string message)
        {
            return MessageBox.Show(message, UpConfig.Instance.Title, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK;
        }
    }
}
