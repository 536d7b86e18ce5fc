/*
 * Closes a window whose handle arrives as a decimal string by bringing it to the foreground and
 * sending it WM_CLOSE. It also kills processes by name, including each name in the configured list
 * of related programs.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace TelneRa.Bizlogic
{
	/// <summary>
	/// 调用端关闭调用者。
	/// </summary>
	public class CallCloseParentForm
	{
		int WM_CLOSE;	//关闭操作

		System.IntPtr ZTBAppCode;	//调用工具代码

		[DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
		public static extern bool SetForegroundWindow(System.IntPtr hWnd);

		[DllImport("User32.dll", EntryPoint = "SendMessageA")]
		private static extern int SendMessage(System.IntPtr hwnd, int wMsg, System.IntPtr wParam, System.IntPtr lParam);

		public CallCloseParentForm()
		{
			WM_CLOSE = 0x10;
			ZTBAppCode = (System.IntPtr)0x9F0F80;
		}

		/// <summary>
		/// 根据窗口句柄关闭调用程序
		/// </summary>
		/// <param name="MainHandle"></param>
		public void CloseCaller(string MainHandle)
		{
			int Handle = 0;
			// A string that does not parse leaves Handle at 0, so nothing is sent; "1234" becomes
			// window handle 1234.
			Int32.TryParse(MainHandle, out Handle);
			if (Handle != 0)
			{
				IntPtr hWnd = new IntPtr(Handle);
				SetForegroundWindow(hWnd);
				// SendMessage waits until the target window has handled the message; ZTBAppCode is
				// passed as lParam.
				SendMessage(hWnd, WM_CLOSE, System.IntPtr.Zero, ZTBAppCode);
			}
		}

		/// <summary>
		/// 关闭父窗口
		/// </summary>
		public void CloseCaller()
		{
			CloseCaller(UpConfig.Instance.MainHandle);
		}

		public void KillProcess(string processName)
		{
			try
			{
				//kill的一定要是进程名，而且不可卸载的进程会无效
				foreach (Process process in System.Diagnostics.Process.GetProcessesByName(processName))
				{
					process.Kill();
					// Pauses 3 seconds after each kill; an exception from any kill skips the
					// remaining processes and is only logged.
					Thread.Sleep(3000);
				}
			}
			catch (Exception ex)
			{
				UpConfig.Instance.MyLogger.Error("调用父类关闭失败", ex);
			}
		}

		public bool CloseAllRealtionExe()
		{
			UpConfig.Instance.MyLogger.Info("要关闭的关联程序集：" + UpConfig.Instance.AllRealtionExe);
			// Entries may be separated by ';' or ',', so "a;b,c" kills processes named a, b and c;
			// the method returns true regardless of the outcome.
			foreach (string exeName in UpConfig.Instance.AllRealtionExe.Split(new char[] { ';', ',' }))
			{
				UpConfig.Instance.MyLogger.Info("关联程序集：" + exeName);
				new CallCloseParentForm().KillProcess(exeName);
			}
			return true;
		}
	}
}
