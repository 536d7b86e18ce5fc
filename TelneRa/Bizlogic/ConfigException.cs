using System;

namespace TelneRa.Bizlogic
{
	/// <summary>
	/// 配置文件加载失败，在UpConfig类触发
	/// </summary>
	public class ConfigException : Exception
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="message">异常info信息</param>
		public ConfigException(string message)
			: base(message)
		{
		}


		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="message">异常info信息</param>
		/// <param name="inner">异常本质</param>
		public ConfigException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
