/*
 * Holds a static initialized flag and an internal Initialize entry point, whose bodies are all
 * empty.
 */
namespace SoftUpdateService.Runtime
{
    internal class ModuleInitializer
    {
        private static bool initialized;

        internal static void Initialize()
        {
        }

        public ModuleInitializer()
        {
        }

        static ModuleInitializer()
        {
        }

    }
}
