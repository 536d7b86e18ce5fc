/*
 * Downloads the list of available update packages from the configured server and adds those newer
 * than UpConfig.Instance.CurrentVersion to UpConfig.Instance.UpdateItems. The downloaded JSON is
 * written to VersionTxtPath and read back from it before being parsed. The selected list is then
 * cut back to end at a flagged item.
 */
using CO5sEPhCP6SpH4XhV2;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using static l2vD8Fitdl8qSVEp19.mEqmoE9UxRmX9ogcto;

namespace TelneRa.Bizlogic
{
	public class NetSpeedHelper
	{
		public NetSpeedHelper()
		{
			NJOADhoFiIhdt67r9V.sa7jdiBzrxqf8();
		}

		public bool GetPackageList()
		{
			string url = $"{UpConfig.Instance.MainUrl}{qZdWvqGMnV(4758)}{UpConfig.Instance.XiaQu}{qZdWvqGMnV(4782)}{UpConfig.Instance.Type.ToUpper()}{qZdWvqGMnV(5520)}";
			string json = "";
			try
			{
				json = DownLoadTool.DownLoadInfoStr(url);
			}
			catch (Exception)
			{
				return false;
			}
			// A null download counts as success with nothing added, and an empty string skips
			// parsing. Only an exception from the download returns false.
			if (json == null)
			{
				return true;
			}
			if (json != "")
			{
				File.WriteAllText(UpConfig.Instance.VersionTxtPath, json);
				json = File.ReadAllText(UpConfig.Instance.VersionTxtPath, Encoding.UTF8);
				List<UpdateItem> list = JsonConvert.DeserializeObject<List<UpdateItem>>(json);
				// This walks the list from its end, so UpdateItems gets the newer entries in
				// reverse order. For example, with versions [1.0, 1.1, 1.2] and current 1.0, it
				// adds 1.2, then 1.1, and skips 1.0. If 1.2's ismust matched, it stops after 1.2.
				for (int i = list.Count - 1; i >= 0; i--)
				{
					UpdateItem updateItem = list[i];
					if (new Version(updateItem.version).CompareTo(new Version(UpConfig.Instance.CurrentVersion)) > 0)
					{
						UpConfig.Instance.UpdateItems.Add(updateItem);
						if (updateItem.ismust == qZdWvqGMnV(1060))
						{
							break;
						}
					}
				}
				// Entries are removed from the end of UpdateItems, including any already there,
				// until one whose ismust or GlobalType matches is reached. If none matches, the
				// list ends up empty.
				for (int j = UpConfig.Instance.UpdateItems.Count - 1; j >= 0; j--)
				{
					UpdateItem updateItem = UpConfig.Instance.UpdateItems[j];
					if (updateItem.ismust == qZdWvqGMnV(1060) || updateItem.GlobalType == qZdWvqGMnV(1060))
					{
						break;
					}
					UpConfig.Instance.UpdateItems.Remove(updateItem);
				}
			}
			return true;
		}
	}
}
