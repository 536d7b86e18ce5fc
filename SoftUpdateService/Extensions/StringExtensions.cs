using System.Collections.Generic;
using System.Text;

namespace SoftUpdateService.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// 按空格拆分命令行，双引号内的部分保持完整
        /// </summary>
        public static string[] SplitArguments(this string commandLine)
        {
            var args = new List<string>();
            var current = new StringBuilder();
            bool inQuotes = false, hasArg = false;
            foreach (char c in commandLine)
            {
                if (c == '"')
                {
                    inQuotes = !inQuotes;
                    hasArg = true;
                }
                else if (c == ' ' && !inQuotes)
                {
                    if (hasArg)
                        args.Add(current.ToString());
                    current.Clear();
                    hasArg = false;
                }
                else
                {
                    current.Append(c);
                    hasArg = true;
                }
            }
            if (hasArg)
                args.Add(current.ToString());
            return args.ToArray();
        }
    }
}
