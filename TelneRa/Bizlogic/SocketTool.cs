using CO5sEPhCP6SpH4XhV2;
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using static l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto;

namespace TelneRa.Bizlogic
{
	internal class SocketTool
	{
		public SocketTool()
		{
			NJOADhoFiIhdt67r9V.sa7jdiBzrxqf8();
		}

		public static int getBodyLenFromHead(string headerString)
		{
			Regex regex = new Regex(qZdWvqGMnV(5656));
			Match match = regex.Match(headerString);
			int result;
			if (match.Success)
			{
				// Only a header that matches the pattern yields a length, and int.Parse throws if
				// the captured group does not fit in an int.
				result = int.Parse(match.Groups[1].ToString());
			}
			else
			{
				result = -1;
			}
			return result;
		}

		public static Socket CreateSocket(string url, out string Exception, out string headerString, int range = 0)
		{
			Exception = "";
			// The URL must start with a fixed prefix and contain a slash after the host; otherwise
			// Substring or IndexOf throws.
			string text = url.Substring(qZdWvqGMnV(5714).Length);
			string text2 = text.Substring(0, text.IndexOf(qZdWvqGMnV(4782)));
			string text3 = text.Substring(text.IndexOf(qZdWvqGMnV(4782)));
			// Port 80 is the default unless the host part carries a colon and a port.
			int num = 80;
			if (text2.Contains(qZdWvqGMnV(576)))
			{
				num = int.Parse(text2.Split(new char[]
				{
					':'
				})[1]);
				text2 = text2.Split(new char[]
				{
					':'
				})[0];
			}
			Socket peer = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			try
			{
				peer.Connect(text2, num);
				string text4 = qZdWvqGMnV(5732) + text3 + qZdWvqGMnV(5744);
				// A range value of zero or less adds no range header, so the request starts from byte
				// zero.
				if (range > 0)
				{
					string text5 = text4;
					text4 = text5 + qZdWvqGMnV(5886) + range.ToString() + qZdWvqGMnV(5916);
				}
				string str = text4;
				text4 = str + qZdWvqGMnV(5926) + text2 + qZdWvqGMnV(576) + num.ToString() + qZdWvqGMnV(6272);
				byte[] bytes = Encoding.UTF8.GetBytes(text4);
				peer.Send(bytes);
				headerString = "";
				// Reads one byte at a time so that nothing past the header terminator is consumed and
				// the body stays on the socket.
				do
				{
					byte[] array = new byte[1];
					if (peer.Receive(array, 0, 1, SocketFlags.None) == 0)
					{
						break;
					}
					headerString += Encoding.ASCII.GetString(array);
				}
				while (!headerString.Contains(qZdWvqGMnV(4248)));
				return peer;
			}
			catch
			{
				// The socket is closed before the error goes on to the caller.
				peer.Close();
				throw;
			}
		}

		public static Socket CreateSocketPost(string url, out string Exception, out string headerString, string SOAPAction, string content)
		{
			Exception = "";
			string text = url.Substring(qZdWvqGMnV(5714).Length);
			string text2 = text.Substring(0, text.IndexOf(qZdWvqGMnV(4782)));
			string text3 = text.Substring(text.IndexOf(qZdWvqGMnV(4782)));
			int num = 80;
			if (text2.Contains(qZdWvqGMnV(576)))
			{
				num = int.Parse(text2.Split(new char[]
				{
					':'
				})[1]);
				text2 = text2.Split(new char[]
				{
					':'
				})[0];
			}
			Socket peer = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			try
			{
				peer.Connect(text2, num);
				// The declared length counts the UTF-8 bytes of the body, as it is sent.
				int length = Encoding.UTF8.GetByteCount(content);
				string[] array = new string[]
				{
					qZdWvqGMnV(6356),
					text3,
					qZdWvqGMnV(6370),
					SOAPAction,
					qZdWvqGMnV(6906),
					text2,
					qZdWvqGMnV(576),
					num.ToString(),
					qZdWvqGMnV(6928),
					length.ToString(),
					qZdWvqGMnV(6968)
				};
				string str3 = string.Concat(array);
				byte[] bytes = Encoding.UTF8.GetBytes(str3);
				peer.Send(bytes);
				headerString = "";
				// Waits for the server's interim header before the body is sent, then reads the final
				// header into headerString.
				do
				{
					byte[] array2 = new byte[1];
					if (peer.Receive(array2, 0, 1, SocketFlags.None) == 0)
					{
						break;
					}
					headerString += Encoding.ASCII.GetString(array2);
				}
				while (!headerString.Contains(qZdWvqGMnV(4248)));
				bytes = Encoding.UTF8.GetBytes(content);
				peer.Send(bytes);
				headerString = "";
				do
				{
					byte[] array3 = new byte[1];
					if (peer.Receive(array3, 0, 1, SocketFlags.None) == 0)
					{
						break;
					}
					headerString += Encoding.ASCII.GetString(array3);
				}
				while (!headerString.Contains(qZdWvqGMnV(4248)));
				return peer;
			}
			catch
			{
				// The socket is closed before the error goes on to the caller.
				peer.Close();
				throw;
			}
		}

		public static string getBody(string headerString, Socket socketClient)
		{
			string empty = string.Empty;
			int num = getBodyLenFromHead(headerString);
			if (num >= 0)
			{
				// When the length is known, reads until that many bytes have arrived or the stream
				// ends; the decoder keeps a multi-byte character split across two reads.
				Stream innerStream = new InnerStream(socketClient);
				Decoder decoder = Encoding.UTF8.GetDecoder();
				int num2 = 0;
				int num3 = 0;
				byte[] array = new byte[UpConfig.Instance.PackageSize * 1024];
				char[] chars = new char[array.Length];
				try
				{
					while (true)
					{
						num2 = innerStream.Read(array, 0, array.Length);
						if (num2 == 0)
						{
							break;
						}
						empty += new string(chars, 0, decoder.GetChars(array, 0, num2, chars, 0));
						num3 += num2;
						if (num == num3)
						{
							break;
						}
					}
				}
				catch (Exception ex)
				{
					Exception ex2 = ex;
					throw ex2;
				}
				finally
				{
					innerStream.Close();
				}
			}
			else
			{
				MemoryStream memoryStream = new MemoryStream();
				// When there is no length, reads until the peer closes the connection and then
				// treats the whole body as gzip data.
				while (true)
				{
					byte[] array2 = new byte[100];
					int num4 = socketClient.Receive(array2, 0, 100, SocketFlags.None);
					if (num4 == 0)
					{
						break;
					}
					memoryStream.Write(array2, 0, num4);
				}
				memoryStream.Position = 0L;
				using (StreamReader streamReader = new StreamReader(new GZipStream(memoryStream, CompressionMode.Decompress), Encoding.GetEncoding(qZdWvqGMnV(7072))))
				{
					empty = streamReader.ReadToEnd();
				}
			}
			return empty;
		}

		public static string CreateSoapWrap(string soapHead, string data)
		{
			string text = qZdWvqGMnV(7086);
			if (!string.IsNullOrEmpty(soapHead))
			{
				string text2 = text;
				text = text2 + qZdWvqGMnV(7510) + soapHead + qZdWvqGMnV(7540);
			}
			string text3 = text;
			return text3 + qZdWvqGMnV(7572) + data + qZdWvqGMnV(7598);
		}

		public static string getSoapBody(string body)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			xmlDocument.LoadXml(body);
			// Takes the text of the first child of the second top-level node, which assumes a
			// declaration followed by the envelope.
			return xmlDocument.ChildNodes[1].ChildNodes[0].InnerText;
		}

		public static string getSoapBody(string headerString, Socket socketClient)
		{
			int num = getBodyLenFromHead(headerString);
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			xmlDocument.Load(new InnerStream(socketClient, num));
			return xmlDocument.ChildNodes[1].ChildNodes[0].InnerText;
		}
	}
}
