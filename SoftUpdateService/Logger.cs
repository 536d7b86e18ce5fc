/*
 * Names each logger after its caller's type and method, taken from the stack frame above the
 * getter.
 */
using System.Diagnostics;
using log4net;

namespace SoftUpdateService
{
    public class Logger
    {
        public static ILog Log
        {
            get
            {
                var method = new StackTrace().GetFrame(1).GetMethod();
                return LogManager.GetLogger(method.DeclaringType.FullName + "." + method.Name);
            }
        }
    }
}
