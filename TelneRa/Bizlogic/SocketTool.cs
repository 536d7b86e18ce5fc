/*
 * Implements a minimal HTTP exchange over raw IPv4 TCP sockets. CreateSocket and CreateSocketPost
 * parse the URL, connect, send a hand-built request and read the response header one byte at a
 * time, then return the still-open socket. Callers pass that header and socket to getBody or
 * getSoapBody, which use getBodyLenFromHead to decide how much to read. CreateSoapWrap builds the
 * envelope text to send through CreateSocketPost. When setup fails, the socket is closed and the
 * exception is rethrown.
 */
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

		/// <summary>
		/// Returns the first capture group of the regex from qZdWvqGMnV(5656) as an int, or -1 when
		/// it does not match. getBody treats -1 as an unknown length. int.Parse throws if the
		/// captured text is not a valid int.
		/// </summary>
		public static int getBodyLenFromHead(string headerString)
		{
			Regex regex = new Regex(qZdWvqGMnV(5656));
			Match match = regex.Match(headerString);
			int result;
			if (match.Success)
			{
				result = int.Parse(match.Groups[1].ToString());
			}
			else
			{
				result = -1;
			}
			return result;
		}

		public static Socket CreateSocket(string url, out string error, out string headerString, int range = 0)
		{
			error = "";
			// Drops as many leading characters as qZdWvqGMnV(5714) has, then splits at the first
			// qZdWvqGMnV(4782) into host and path, with the path keeping that separator. If the
			// separator is absent, IndexOf gives -1 and Substring throws
			// ArgumentOutOfRangeException.
			string hostAndPath = url.Substring(qZdWvqGMnV(5714).Length);
			string host = hostAndPath.Substring(0, hostAndPath.IndexOf(qZdWvqGMnV(4782)));
			string path = hostAndPath.Substring(hostAndPath.IndexOf(qZdWvqGMnV(4782)));
			// The port defaults to 80. When the host is split on ':', the second piece becomes the
			// port, so "server:8080" gives host "server" and port 8080.
			int port = 80;
			if (host.Contains(qZdWvqGMnV(576)))
			{
				port = int.Parse(host.Split(new char[]
				{
					':'
				})[1]);
				host = host.Split(new char[]
				{
					':'
				})[0];
			}
			Socket peer = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			try
			{
				peer.Connect(host, port);
				string request = qZdWvqGMnV(5732) + path + qZdWvqGMnV(5744);
				// The range text is added only for a positive range, so the default 0 leaves it
				// out.
				if (range > 0)
				{
					request += qZdWvqGMnV(5886) + range.ToString() + qZdWvqGMnV(5916);
				}
				request += qZdWvqGMnV(5926) + host + qZdWvqGMnV(576) + port.ToString() + qZdWvqGMnV(6272);
				byte[] bytes = Encoding.UTF8.GetBytes(request);
				peer.Send(bytes);
				headerString = "";
				// Reading a single byte at a time takes nothing past the header off the socket,
				// which leaves the body for getBody. The loop stops at qZdWvqGMnV(4248) or when
				// the peer closes.
				do
				{
					byte[] buffer = new byte[1];
					if (peer.Receive(buffer, 0, 1, SocketFlags.None) == 0)
					{
						break;
					}
					headerString += Encoding.ASCII.GetString(buffer);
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

		/// <summary>
		/// This uses the same URL parsing and connection as CreateSocket. A header is read after
		/// sending the request head and again after sending content, and only the second reaches
		/// the caller.
		/// </summary>
		public static Socket CreateSocketPost(string url, out string error, out string headerString, string SOAPAction, string content)
		{
			error = "";
			string hostAndPath = url.Substring(qZdWvqGMnV(5714).Length);
			string host = hostAndPath.Substring(0, hostAndPath.IndexOf(qZdWvqGMnV(4782)));
			string path = hostAndPath.Substring(hostAndPath.IndexOf(qZdWvqGMnV(4782)));
			int port = 80;
			if (host.Contains(qZdWvqGMnV(576)))
			{
				port = int.Parse(host.Split(new char[]
				{
					':'
				})[1]);
				host = host.Split(new char[]
				{
					':'
				})[0];
			}
			Socket peer = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			try
			{
				peer.Connect(host, port);
				// The declared length counts the UTF-8 bytes of the body, as it is sent.
				int length = Encoding.UTF8.GetByteCount(content);
				string[] parts = new string[]
				{
					qZdWvqGMnV(6356),
					path,
					qZdWvqGMnV(6370),
					SOAPAction,
					qZdWvqGMnV(6906),
					host,
					qZdWvqGMnV(576),
					port.ToString(),
					qZdWvqGMnV(6928),
					length.ToString(),
					qZdWvqGMnV(6968)
				};
				string request = string.Concat(parts);
				byte[] bytes = Encoding.UTF8.GetBytes(request);
				peer.Send(bytes);
				headerString = "";
				do
				{
					byte[] buffer = new byte[1];
					if (peer.Receive(buffer, 0, 1, SocketFlags.None) == 0)
					{
						break;
					}
					headerString += Encoding.ASCII.GetString(buffer);
				}
				while (!headerString.Contains(qZdWvqGMnV(4248)));
				bytes = Encoding.UTF8.GetBytes(content);
				peer.Send(bytes);
				// This clears the first header, so headerString returns only the one that follows
				// the body.
				headerString = "";
				do
				{
					byte[] buffer = new byte[1];
					if (peer.Receive(buffer, 0, 1, SocketFlags.None) == 0)
					{
						break;
					}
					headerString += Encoding.ASCII.GetString(buffer);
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
			string body = string.Empty;
			int length = getBodyLenFromHead(headerString);
			if (length >= 0)
			{
				// When the length is known, reads until that many bytes have arrived or the stream
				// ends; the decoder keeps a multi-byte character split across two reads.
				Stream innerStream = new InnerStream(socketClient);
				Decoder decoder = Encoding.UTF8.GetDecoder();
				int received = 0;
				int total = 0;
				byte[] buffer = new byte[UpConfig.Instance.PackageSize * 1024];
				char[] chars = new char[buffer.Length];
				try
				{
					while (true)
					{
						received = innerStream.Read(buffer, 0, buffer.Length);
						if (received == 0)
						{
							break;
						}
						body += new string(chars, 0, decoder.GetChars(buffer, 0, received, chars, 0));
						total += received;
						// For example, with a length of 5000 and a 4096-byte buffer, full reads
						// give totals of 4096 and then 5000, and the loop stops. If the total
						// passes the length without equalling it, reading goes on until the stream
						// ends.
						if (length == total)
						{
							break;
						}
					}
				}
				catch (Exception ex)
				{
					throw ex;
				}
				finally
				{
					innerStream.Close();
				}
			}
			else
			{
				// With no length in the header, this collects 100-byte chunks until the peer
				// closes. The bytes are then GZip-decompressed and decoded with the encoding named
				// by qZdWvqGMnV(7072), and non-GZip data makes the read throw.
				MemoryStream memoryStream = new MemoryStream();
				while (true)
				{
					byte[] buffer = new byte[100];
					int received = socketClient.Receive(buffer, 0, 100, SocketFlags.None);
					if (received == 0)
					{
						break;
					}
					memoryStream.Write(buffer, 0, received);
				}
				// Rewinds so decompression starts at the first byte written.
				memoryStream.Position = 0L;
				using (StreamReader streamReader = new StreamReader(new GZipStream(memoryStream, CompressionMode.Decompress), Encoding.GetEncoding(qZdWvqGMnV(7072))))
				{
					body = streamReader.ReadToEnd();
				}
			}
			return body;
		}

		public static string CreateSoapWrap(string soapHead, string data)
		{
			string envelope = qZdWvqGMnV(7086);
			// The header part is included only when soapHead is non-empty. Both soapHead and data
			// are inserted as given.
			if (!string.IsNullOrEmpty(soapHead))
			{
				envelope += qZdWvqGMnV(7510) + soapHead + qZdWvqGMnV(7540);
			}
			return envelope + qZdWvqGMnV(7572) + data + qZdWvqGMnV(7598);
		}

		public static string getSoapBody(string body)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			xmlDocument.LoadXml(body);
			// This needs at least two top-level nodes, such as a declaration followed by the root.
			// Otherwise the node list indexer returns null and a NullReferenceException follows.
			return xmlDocument.ChildNodes[1].ChildNodes[0].InnerText;
		}

		public static string getSoapBody(string headerString, Socket socketClient)
		{
			int num = getBodyLenFromHead(headerString);
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			// Parses the XML straight from the socket through an InnerStream given the header's
			// length, which may be -1.
			xmlDocument.Load(new InnerStream(socketClient, num));
			return xmlDocument.ChildNodes[1].ChildNodes[0].InnerText;
		}
	}
}
