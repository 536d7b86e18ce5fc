using System.Drawing;
using System.Resources;

namespace TelneRa.Properties
{
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("TelneRa.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static Bitmap background
        {
            get { return (Bitmap)ResourceManager.GetObject("background"); }
        }
    }
}
