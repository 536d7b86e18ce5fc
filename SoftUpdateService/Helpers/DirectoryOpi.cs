using System.IO;

namespace SoftUpdateService.Helpers
{
    public static class DirectoryOpi
    {
        /// <summary>
        /// 删除目录及其内容，目录不存在时不做任何事
        /// </summary>
        public static void Delete(string dir)
        {
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        /// <summary>
        /// 递归拷贝目录，覆盖已有文件
        /// </summary>
        public static void Copy(string src, string dst)
        {
            Directory.CreateDirectory(dst);
            foreach (var file in Directory.GetFiles(src))
                File.Copy(file, Path.Combine(dst, Path.GetFileName(file)), true);
            foreach (var dir in Directory.GetDirectories(src))
                Copy(dir, Path.Combine(dst, Path.GetFileName(dir)));
        }
    }
}
