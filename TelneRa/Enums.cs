namespace TelneRa
{
    /// <summary>
    /// 运行模式：-normal、-auto、-autoRepair
    /// </summary>
    public enum RunMode
    {
        normal,
        automation,
        autorepair
    }

    /// <summary>
    /// 文件校验方式：MD5（Base64）或SHA1（十六进制）
    /// </summary>
    public enum EncryptMode
    {
        MD5,
        Hash
    }
}
