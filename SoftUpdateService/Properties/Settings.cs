using System.Configuration;

namespace SoftUpdateService.Properties
{
    /// <summary>
    /// 服务配置（SoftUpdateService.exe.config）；AppKey和AppSecret为加密值
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.0.0")]
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("VX85EJdQ+P7w9CCgmjW0rg==")]
        public string AppKey
        {
            get { return (string)this["AppKey"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("VX85EJdQ+P4AscXOTKfha6KSd3pnjc0e")]
        public string AppSecret
        {
            get { return (string)this["AppSecret"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("local")]
        public string PlatformCode
        {
            get { return (string)this["PlatformCode"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("061f32ec-49b9-4a56-a210-b2dc88a34b74")]
        public string ServiceGuid
        {
            get { return (string)this["ServiceGuid"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:8732")]
        public string ServiceUrl
        {
            get { return (string)this["ServiceUrl"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("/api/softupdate")]
        public string MethodUrl
        {
            get { return (string)this["MethodUrl"]; }
        }
    }
}
