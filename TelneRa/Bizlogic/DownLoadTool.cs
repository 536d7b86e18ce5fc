/*
 * Downloads a file over a raw socket into a local path, resuming from whatever length the file
 * already has, and accepts the file only if its MD5 or SHA1 checksum matches. Progress is raised
 * as a 0–100 percentage through OnProgressChanged. DownLoadPackage logs every failure and turns it
 * into a false result, while DownLoadInfoStr rethrows. Both methods require the response header to
 * report 206 Partial Content.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;

namespace TelneRa.Bizlogic
{
	/// <summary>
	/// 下载控件，因为下载的可能是升级包，或增加的文件（比如图片）
	/// </summary>
	public class DownLoadTool
	{
		public delegate void ProgressChangeDelegate(string message, int CurrentVal);

		/// <summary>
		/// 进度变化事件
		/// </summary>
		public event ProgressChangeDelegate OnProgressChanged;

		/// <summary>
		/// Raises the event only when a handler is attached.
		/// </summary>
		protected void UpdateProcessInfo(string msg, int CurrentVal)
		{
			if (OnProgressChanged != null)
			{
				OnProgressChanged(msg, CurrentVal);
			}
		}

		/// <summary>
		/// 下载文件
		/// </summary>
		/// <param name="url"></param>
		/// <param name="destpath"></param>
		/// <param name="strDllmd5"></param>
		/// <param name="encryptMode"></param>
		/// <returns></returns>
		public bool DownLoadPackage(string url, string destpath, string strDllmd5, EncryptMode encryptMode)
		{
			try
			{
				//增加目录判断
				string dirpath = Path.GetDirectoryName(destpath);
				if (!Directory.Exists(dirpath))
				{
					Directory.CreateDirectory(dirpath);
				}
				Int64 startPos = 0;
				if (File.Exists(destpath))
				{
					UpdateProcessInfo("文件已存在", 50);
					// A file that is already complete and matches skips the network entirely; a
					// file that does not match is kept, and its length becomes the resume offset.
					if (CheckFile(destpath, strDllmd5, encryptMode))
					{
						return true;
					}
				}
				//文件必须先创建，这样才能写
				else
				{
					File.Create(destpath).Close();
				}
				if (File.Exists(destpath))
				{
					startPos = new System.IO.FileInfo(destpath).Length;//断续下载的关键参数
				}
				string head = "";
				string error = "";
				int bufferSize = UpConfig.Instance.PackageSize * 1024;
				// The current file length is passed to CreateSocket as the starting offset;
				// Convert.ToInt32 throws when the length exceeds the int range, and that ends as a
				// false result.
				Socket s = SocketTool.CreateSocket(url, out error, out head, Convert.ToInt32(startPos));
				if (!(head.Contains("HTTP/1.1 206 Partial Content")) && !(head.Contains("HTTP/1.0 206 Partial Content")))
				{
					s.Close();
					throw new Exception("响应头部错误:" + head);
				}
				Int64 total_bytes = SocketTool.getBodyLenFromHead(head);
				//如果存在文件比原文件还大，则删除
				if (startPos > total_bytes)
				{
					File.Delete(destpath);
					startPos = 0;
					File.Create(destpath).Close();
				}
				Stream ns = new InnerStream(s);
				int receiveBytes = 0;
				byte[] buffer = new byte[bufferSize];
				// Integer division happens before the cast: 3000 of 12000 bytes gives 25. A total
				// of 0 throws, and the method returns false.
				double pro = (startPos * 100 / total_bytes);
				UpdateProcessInfo("文件已接收", Convert.ToInt32(pro));
				FileStream fs = null;
				try
				{
					fs = new FileStream(destpath, System.IO.FileMode.Open, System.IO.FileAccess.Write);
					// FileMode.Open together with this position writes after the bytes already on
					// disk.
					fs.Position = startPos;
					while (true)
					{
						receiveBytes = ns.Read(buffer, 0, buffer.Length); //下载 
						if (receiveBytes == 0)
						{
							break;
						}
						fs.Write(buffer, 0, receiveBytes);
						startPos = startPos + receiveBytes;
						pro = (startPos * 100 / total_bytes);
						UpdateProcessInfo("文件已接收", Convert.ToInt32(pro));
						// Stops at the reported total even if the stream has more data, or earlier
						// if the stream ends first.
						if (startPos == total_bytes)     //已经发送总文件，停止循环
						{
							break;
						}
					}
				}
				catch (Exception e)
				{
					throw e;
				}
				finally
				{
					if (fs != null)
					{
						fs.Close();
					}
					if (ns != null)
					{
						ns.Close();
					}
					if (s != null)
					{
						s.Close();
						s = null;
					}
				}
				UpdateProcessInfo("文件已接收", 100);      //更新进度条
				if (CheckFile(destpath, strDllmd5, encryptMode))
				{
					return true;
				}
				else
				{
					UpConfig.Instance.MyLogger.Warn("文件MD5不一致！");
					//	报错删除
					File.Delete(destpath);
					return false;
				}
			}
			catch (Exception e)
			{
				UpConfig.Instance.MyLogger.Error(url + "下载失败", e);
				return false;
			}
		}

		/// <summary>
		/// 下载文件为字符串
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		public static string DownLoadInfoStr(string url)
		{
			string body = "";
			Socket s = null;
			try
			{
				string head = "";
				string error = "";
				int bufferSize = UpConfig.Instance.PackageSize * 1024;
				// Always requests from offset 0 and returns the whole body as a string; on failure
				// the socket is closed and the error is logged and rethrown.
				s = SocketTool.CreateSocket(url, out error, out head, 0);
				if (!(head.Contains("HTTP/1.1 206 Partial Content")) && !(head.Contains("HTTP/1.0 206 Partial Content")))
				{
					throw new Exception("响应头部错误:" + head);
				}
				body = SocketTool.getBody(head, s);
				if (s != null)
				{
					s.Close();
					s = null;
				}
			}
			catch (Exception e)
			{
				if (s != null)
				{
					s.Close();
					s = null;
				}
				UpConfig.Instance.MyLogger.Error(url + "下载失败", e);
				throw e;
			}
			return body;
		}

		public static void DownLoadByAlvorioBQ(string url)
		{
			// Opens the URL in Internet Explorer and then ends this whole process.
			Process.Start("IExplore.exe", url);
			Environment.Exit(0);

		}
		/// <summary>
		/// 检查本地文件是否正确。默认使用MD5
		/// </summary>
		/// <param name="destpath"></param>
		/// <param name="strDllmd5"></param>
		/// <param name="encryptMode"></param>
		/// <returns></returns>
		static bool CheckFile(string destpath, string strDllmd5, EncryptMode encryptMode)
		{
			// Hash selects the SHA1 hex comparison; every other mode uses the Base64 MD5
			// comparison.
			if (encryptMode == EncryptMode.Hash)
			{
				if (Crypt.CheckHashFile(destpath, strDllmd5))
				{
					return true;
				}
			}
			else if (Crypt.CheckMd5(destpath, strDllmd5))
			{
				return true;
			}
			return false;
		}


	}
}
