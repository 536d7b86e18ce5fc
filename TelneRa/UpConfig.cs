/*
 * Holds the updater's run settings in one lazily created shared instance. InitByArgs is the entry
 * point: it reads switches from the command-line arguments into properties, picks an XML config
 * file (an argument path or a fallback name), then calls InitUpConfigFromFile to fill title, app
 * id, version type, jurisdiction and URLs. Encrypted URL nodes are hex strings that Decrypt turns
 * back into text with DES. Other code reads the results through Instance, so InitByArgs must run
 * before those properties are used.
 */
using TelneRa.Bizlogic;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace TelneRa
{
    public class UpConfig
    {
        /// <summary>
        /// Created on the first read of Instance and reused afterwards; every setter in InitByArgs
        /// writes through this same object.
        /// </summary>
        private static UpConfig m_Instance;
        private MyLogger m_MyLogger;
        private UpConfig() { }
        public static UpConfig Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new UpConfig();
                }
                return m_Instance;
            }
        }
        /// <summary>
        /// Created on first access, so callers never get null from this property.
        /// </summary>
        public MyLogger MyLogger
        {
            get
            {
                if (m_MyLogger == null)
                {
                    m_MyLogger = new MyLogger();
                }
                return m_MyLogger;
            }

        }
        /// <summary>
        /// Arguments are handled in order, so a later mode switch overrides an earlier one. Any
        /// failure to find a config file surfaces as ConfigException before any XML is read.
        /// </summary>
        public void InitByArgs(string[] args)
        {
            string strConfigFilePath = "";
            foreach (string strArg in args)
            {
                // "-autoRepair" also starts with "-auto", so it has to be excluded here or it
                // would select automation instead of autorepair.
                if (strArg.StartsWith("-auto") && !strArg.StartsWith("-autoRepair"))
                {
                    Instance.UpStyle = RunMode.automation;
                }
                else if (strArg.StartsWith("-normal"))
                {
                    Instance.UpStyle = RunMode.normal;
                }
                else if (strArg.StartsWith("-autoRepair"))
                {
                    Instance.UpStyle = RunMode.autorepair;
                }
                else if (strArg.StartsWith("-main="))
                {
                    // Only the text before the first comma is kept, e.g. "-main=123,456" gives
                    // MainHandle "123".
                    Instance.MainHandle = strArg.Substring("-main=".Length).Split(',')[0];
                }
                else if (strArg.StartsWith("-cv:"))
                {
                    Instance.CurrentVersion = strArg.Substring("-cv:".Length);
                }
                else if (strArg.StartsWith("-nv:"))
                {
                    Instance.NewVersion = strArg.Substring("-nv:".Length);
                }
                else if (!strArg.StartsWith("-") && File.Exists(strArg))
                {
                    // When several existing file paths are passed, the last one wins.
                    strConfigFilePath = strArg;
                }
            }
            // File.Exists is false for an empty string, so with no path argument this falls back
            // to the default name, which is resolved against the current working directory.
            if (!File.Exists(strConfigFilePath))
            {
                if (File.Exists(Constant.UPCONFIG_FILENAME))
                {
                    strConfigFilePath = Constant.UPCONFIG_FILENAME;
                }
                else
                {
                    throw new ConfigException("配置文件错误，请确保配置文件存在");
                }
            }
            InitUpConfigFromFile(strConfigFilePath);
            // Points one folder above the startup directory, e.g. startup folder X\Bin gives
            // X\localfiles\cache\Config.xml.
            CheckXmlConfigName = Path.Combine(Directory.GetParent(System.Windows.Forms.Application.StartupPath).FullName, @"localfiles\cache\Config.xml");
        }

        /// <summary>
        /// 读取配置文件内容
        /// </summary>
        /// <param name="strConfigFilePath"></param>
        private void InitUpConfigFromFile(string strConfigFilePath)
        {
            // Any exception inside, including a missing Title, AppID or VerType node
            // (SelectSingleNode returns null, so InnerText throws) or a bad hex string in Decrypt,
            // is replaced by the same ConfigException message.
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.Load(strConfigFilePath);
                this.Title = xml.SelectSingleNode("config/Title").InnerText;
                if (string.IsNullOrEmpty(this.Title))
                {
                    this.Title = "软件瑞友更新器";
                }
                this.AppName = xml.SelectSingleNode("config/AppID").InnerText;
                // Fixed value; the config file has no setting for it.
                this.PackageSize = 512;
                this.Type = xml.SelectSingleNode("config/VerType").InnerText;

                XmlNode xn = xml.SelectSingleNode("config/jurisdiction");
                if (xn == null)
                {
                    throw new ConfigException("升级来源不正确!");
                }
                this.XiaQu = xn.InnerText;

                xn = xml.SelectSingleNode("config/UpdateSource");
                // A missing or empty node uses the built-in default address instead of decrypting.
                this.MainUrl = xn != null && !string.IsNullOrEmpty(xn.InnerText) ? Decrypt(xn.InnerText, "PT_PTDate") : "http://update.alvorio.com.cn";

                xn = xml.SelectSingleNode("config/ToolHistoryUrl");
                // When the node is absent or empty, HelpUrl keeps its field initializer value.
                this.HelpUrl = xn != null && !string.IsNullOrEmpty(xn.InnerText) ? Decrypt(xn.InnerText, "PT_PTDate") : this.HelpUrl;

                xn = xml.SelectSingleNode("config/StartUpExe");
                this.StartUpExe = xn != null && !string.IsNullOrEmpty(xn.InnerText) ? xn.InnerText : "AlvorioFrameworkClientHost.exe";

                xn = xml.SelectSingleNode("config/allExeName");
                this.AllRealtionExe = xn != null && !string.IsNullOrEmpty(xn.InnerText) ? xn.InnerText : "説限契圄,AlvorioFrameworkClientHost";
            }
            catch (Exception)
            {
                throw new ConfigException("升级来源不正确!");
            }
        }

        #region 窗体初始化参数

        private RunMode _UpStyle = RunMode.normal;
        /// <summary>
        /// 升级模式 入口默认为normal
        /// </summary>
        public RunMode UpStyle
        {
            get { return _UpStyle; }
            set { _UpStyle = value; }
        }
        private string _MainHandle;

        public string MainHandle
        {
            get { return _MainHandle; }
            set { _MainHandle = value; }
        }
        private string _ConfigPath;
        [Obsolete("直接加载之后就直接全部拆解成参数,直接用字符串ConfigXml就行了")]
        public string ConfigPath
        {
            get { return _ConfigPath; }
            set { _ConfigPath = value; }
        }

        private string _ConfigContent;
        public string ConfigContent
        {
            get { return _ConfigContent; }
            set { _ConfigContent = value; }
        }

        private string _ToolHistoryUrl_CDN;

        public string ToolHistoryUrl_CDN
        {
            get { return _ToolHistoryUrl_CDN; }
            set { _ToolHistoryUrl_CDN = value; }
        }
        private string _Title;

        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }
        private string _AppName;

        public string AppName
        {
            get { return _AppName; }
            set { _AppName = value; }
        }
        private int _PackageSize;

        public int PackageSize
        {
            get { return _PackageSize; }
            set { _PackageSize = value; }
        }
        private string _Type;

        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }
        private string _XiaQu;

        public string XiaQu
        {
            get { return _XiaQu; }
            set { _XiaQu = value; }
        }
        private string _MainUrl;


        public string MainUrl
        {
            get { return _MainUrl; }
            set { _MainUrl = value; }
        }
        /// <summary>
        /// Public field, starts empty; nothing in this class fills it.
        /// </summary>
        public List<UpdateItem> UpdateItems = new List<UpdateItem>();
        public UpdateItem updateItem { get; set; }
        private string _CheckXmlConfigName;

        public string CheckXmlConfigName
        {
            get { return _CheckXmlConfigName; }
            set { _CheckXmlConfigName = value; }
        }

        /// <summary>
        /// Starts empty so the getter reports the default until a "-cv:" argument sets it.
        /// </summary>
        private string m_CurrentVersion = "";
        /// <summary>
        /// 当前主程序版本号
        /// </summary>
        public string CurrentVersion
        {
            get
            {
                if (string.IsNullOrEmpty(m_CurrentVersion))
                {
                    // Returned for null or empty, so callers always get a version string even when
                    // "-cv:" was not passed.
                    return "1.0.0.0";
                }
                return m_CurrentVersion;
            }
            set { m_CurrentVersion = value; }
        }
        private string m_NewVersion = "";
        /// <summary>
        /// 最重要更新的版本号
        /// </summary>
        public string NewVersion
        {
            get { return m_NewVersion; }
            set { m_NewVersion = value; }
        }

        public string HelpUrl = "http://www.alvorio.com.cn";

        private string _StartUpExe;
        /// <summary>
        /// 升级完毕之后应该启动的主程序 没有填写为AlvorioFrameworkClientHost
        /// </summary>
        public string StartUpExe
        {
            get { return _StartUpExe; }
            set { _StartUpExe = value; }
        }

        private string _allRelationExe;
        /// <summary>
        /// 所有跟其相关的程序名
        /// </summary>
        public string AllRealtionExe
        {
            get { return _allRelationExe; }
            set { _allRelationExe = value; }
        }
        public string VersionTxtPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "versiondata.txt");

        /// <summary>
        /// 是否是静默更新
        /// </summary>
        private bool slientUpdate;

        public bool SlientUpdate
        {
            get { return slientUpdate; }
            set { slientUpdate = value; }
        }

        #endregion

        #region 字符串加解密

        /// <summary>
        /// Input is hex text, two characters per byte, e.g. "4A0F" gives bytes 0x4A and 0x0F; with
        /// an odd length the last character is ignored. Non-hex characters make Convert.ToInt32
        /// throw.
        /// </summary>
        private string Decrypt(string pToDecrypt, string sKey)
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] inputByteArray = new byte[pToDecrypt.Length / 2];
            for (int x = 0; x < pToDecrypt.Length / 2; x++)
            {
                int i = (Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16));
                inputByteArray[x] = (byte)i;
            }
            // DES needs an 8-byte key; only the first 8 characters are used, and the key is
            // shorter than 8 characters only if Substring throws.
            sKey = sKey.Substring(0, 8);
            des.Key = Encoding.ASCII.GetBytes(sKey);
            // The same 8 bytes serve as key and IV, so an encrypted value must have been produced
            // with that identical pair.
            des.IV = Encoding.ASCII.GetBytes(sKey);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            // Flushes the final block and removes the padding; a wrong key or corrupted input
            // usually throws a CryptographicException here.
            cs.FlushFinalBlock();
            // Encoding.Default is the system ANSI code page on the .NET Framework, so the decoded
            // text depends on the machine's locale settings.
            return System.Text.Encoding.Default.GetString(ms.ToArray());
        }

        #endregion
    }
}
