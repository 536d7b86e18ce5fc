using CO5sEPhCP6SpH4XhV2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using static l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto;

namespace TelneRa.Bizlogic
{
	public class RepairFile
	{
		public RepairFile()
		{
			NJOADhoFiIhdt67r9V.sa7jdiBzrxqf8();
		}

		public static Dictionary<string, string> Verify()
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			XmlDocument xmlDocument = new XmlDocument();
			// With no resolver set, the manifest cannot pull in external entities or DTDs.
			xmlDocument.XmlResolver = null;
			Dictionary<string, string> result;
			try
			{
				xmlDocument.Load(UpConfig.Instance.CheckXmlConfigName);
				foreach (XmlNode xmlNode in xmlDocument.SelectNodes(qZdWvqGMnV(5536)))
				{
					string text = xmlNode.Attributes[qZdWvqGMnV(5570)].Value.ToString();
					string text2 = xmlNode.Attributes[qZdWvqGMnV(5590)].Value.ToString();
					string str = $"{Path.GetDirectoryName(UpConfig.Instance.CheckXmlConfigName)}{qZdWvqGMnV(2700)}{text2}";
					// A missing file and a hash mismatch are both recorded with the relative path
					// as key and the expected hash as value.
					if (!File.Exists(str))
					{
						UpConfig.Instance.MyLogger.Warn(qZdWvqGMnV(5608) + text2);
						// Dictionary.Add throws if the manifest lists the same path twice, and the
						// catch below logs and rethrows that.
						dictionary.Add(xmlNode.Attributes[qZdWvqGMnV(5590)].Value.ToString(), text);
					}
					else if (!Crypt.CheckHashFile(str, text))
					{
						UpConfig.Instance.MyLogger.Warn(qZdWvqGMnV(5622) + text2);
						dictionary.Add(text2, text);
					}
				}
				result = dictionary;
				return result;
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				UpConfig.Instance.MyLogger.Error(qZdWvqGMnV(5636), ex2);
				// Rethrowing with "throw ex2" resets the stack trace to this line.
				throw ex2;
			}
		}
	}
}
