// Stand-in for the obfuscator runtime that the shipped updater carried. Its string table is not
// part of this source and stays hidden: every protected string reads as empty, and the start-up
// call does nothing.
namespace CO5sEPhCP6SpH4XhV2
{
    public class NJOADhoFiIhdt67r9V
    {
        public static void sa7jdiBzrxqf8()
        {
        }
    }
}

namespace l2vD8Fitdl8qSVEp19
{
    public class mEqmoE9UxRmX9ogcto
    {
        public static string qZdWvqGMnV(int id)
        {
            return "";
        }
    }
}
