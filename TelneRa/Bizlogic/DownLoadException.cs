using System;

namespace TelneRa.Bizlogic
{
	/// <summary>
	/// 下载失败异常
	/// </summary>
	public class DownLoadException : Exception
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="message">异常info信息</param>
		public DownLoadException(string message)
			: base(message)
		{
		}


		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="message">异常info信息</param>
		/// <param name="inner">异常本质</param>
		public DownLoadException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
