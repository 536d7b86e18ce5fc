/*
 * Checks each file listed in the check XML against the hash recorded for it and returns those that
 * are missing or differ. The result maps each relative path to its expected hash.
 */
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
			// With no resolver, loading the document fetches no external resources it refers to.
			xmlDocument.XmlResolver = null;
			try
			{
				xmlDocument.Load(UpConfig.Instance.CheckXmlConfigName);
				foreach (XmlNode xmlNode in xmlDocument.SelectNodes(qZdWvqGMnV(5536)))
				{
					string hash = xmlNode.Attributes[qZdWvqGMnV(5570)].Value;
					string relativePath = xmlNode.Attributes[qZdWvqGMnV(5590)].Value;
					// Each path is taken relative to the folder that holds the check XML file.
					string filePath = $"{Path.GetDirectoryName(UpConfig.Instance.CheckXmlConfigName)}{qZdWvqGMnV(2700)}{relativePath}";
					if (!File.Exists(filePath))
					{
						UpConfig.Instance.MyLogger.Warn(qZdWvqGMnV(5608) + relativePath);
						// A path that appears twice in the XML makes Add throw. That exception,
						// like any failure to load or read an attribute, is logged below and
						// passed on.
						dictionary.Add(relativePath, hash);
					}
					else if (!Crypt.CheckHashFile(filePath, hash))
					{
						UpConfig.Instance.MyLogger.Warn(qZdWvqGMnV(5622) + relativePath);
						dictionary.Add(relativePath, hash);
					}
				}
				return dictionary;
			}
			catch (Exception ex)
			{
				UpConfig.Instance.MyLogger.Error(qZdWvqGMnV(5636), ex);
				// Rethrowing with "throw ex" resets the stack trace to this line.
				throw ex;
			}
		}
	}
}
