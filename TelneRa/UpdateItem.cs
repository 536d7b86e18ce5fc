/*
 * One version-list entry with every field kept as a string, so flags such as isimportant arrive as
 * '0' or '1' text.
 */
using System;

namespace TelneRa
{
    /// <summary>
    /// 更新包列表（versiondata.txt）中的一项
    /// </summary>
    [Serializable]
    public class UpdateItem
    {
        public string version;
        public string rowguid;
        public string md5;
        public string isimportant;
        public string ismust;
        public string GlobalType;
    }
}
