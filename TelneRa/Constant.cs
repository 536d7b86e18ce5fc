/*
 * Holds the configuration file names and a serializable record pairing a list of update items with
 * their generation date.
 */
using System;
using System.Collections.Generic;

namespace TelneRa
{
    public class Constant
    {
        [Obsolete("应该是没用了")]
        public static string MAINAREA_FILENAME = "MainArea";
        public static string UPCONFIG_FILENAME = "upconfig.xml";
    }
    [Serializable]
    public class UpdateInfo
    {
        public List<UpdateItem> items;
        public DateTime gendate;
    }
}
