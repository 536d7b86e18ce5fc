using AlvorioWinLib.Common.Security;
using System;
using System.IO;
using System.Text;

namespace SoftUpdateService.Properties
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class Resources
    {
        
        private Resources()
        {
        }
        
        public static string AppKey
        {
            get
            {
                return Encoding.UTF8.GetString(DESHelper.DesDecrypt(Convert.FromBase64String(Properties.Settings.Default.AppKey)));
            }
        }
        
        public static string AppSecret
        {
            get
            {
                return Encoding.UTF8.GetString(DESHelper.DesDecrypt(Convert.FromBase64String(Properties.Settings.Default.AppSecret)));
            }
        }
        
        public static string PlatformCode
        {
            get
            {
                return Properties.Settings.Default.PlatformCode;
            }
        }
        
        public static string ServiceGuid
        {
            get
            {
                return Properties.Settings.Default.ServiceGuid;
            }
        }

        /// <summary>
        /// 读取嵌入的文本资源
        /// </summary>
        public static string StringValue(string name)
        {
            using (var reader = new StreamReader(typeof(Resources).Assembly.GetManifestResourceStream(name)))
            {
                return reader.ReadToEnd();
            }
        }

        public static string log4net
        {
            get
            {
                return Properties.Resources.StringValue("SoftUpdateService.log4net.xml");
            }
        }
        
    }
}
