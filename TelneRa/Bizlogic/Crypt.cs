/*
 * Computes file checksums to compare with expected strings: MD5 encoded as Base64, and SHA1 as
 * uppercase hexadecimal with no separators. Each Check method recomputes the value and compares it
 * exactly, so the expected string must use the same encoding and letter case as the matching
 * format.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace TelneRa.Bizlogic
{
	/// <summary>
	/// 文件校验工具
	/// </summary>
	public class Crypt
	{
		/// <summary>
		/// 校验文件的MD5值
		/// </summary>
		/// <param name="filePath"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool CheckMd5(string filePath, string value)
		{
			return MD5(filePath) == value;
		}

		/// <summary>
		/// 计算文件的MD5值（Base64）
		/// </summary>
		/// <param name="FilePath"></param>
		/// <returns></returns>
		public static string MD5(string FilePath)
		{
			byte[] hash = null;
			// File.Open throws when the file is missing; FileShare.Read lets other readers keep
			// the file open during hashing.
			using (FileStream stream = File.Open(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
				{
					hash = md5.ComputeHash(stream);
				}
				stream.Close();
			}
			if (hash == null)
			{
				return "";
			}
			return Convert.ToBase64String(hash);
		}

		/// <summary>
		/// 校验文件的SHA1值
		/// </summary>
		/// <param name="filePath"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool CheckHashFile(string filePath, string value)
		{
			return HashFile(filePath) == value;
		}

		/// <summary>
		/// 计算文件的SHA1值（十六进制）
		/// </summary>
		/// <param name="strFileName"></param>
		/// <returns></returns>
		public static string HashFile(string strFileName)
		{
			// Unlike MD5, a missing file gives an empty result instead of an exception.
			if (!File.Exists(strFileName))
			{
				return "";
			}
			string hashText = "";
			FileStream stream = null;
			SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
			try
			{
				stream = new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				// BitConverter produces "AB-01-…"; removing the dashes gives "AB01…".
				hashText = BitConverter.ToString(sha1.ComputeHash(stream)).Replace("-", "");
			}
			catch (Exception ex)
			{
				// Any read failure is rethrown with the original message and the file name.
				throw new Exception("计算文件哈希失败：" + ex.Message + " 文件：" + strFileName);
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
			return hashText;
		}
	}
}
