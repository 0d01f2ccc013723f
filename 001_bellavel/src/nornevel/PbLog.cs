using System;
using System.Diagnostics;
using System.Threading;

namespace nornevel
{
    /// <summary>
    /// Static logging helper; every message is prefixed with "Pb: " and written through Trace.
    /// </summary>
    public class PbLog
    {
        public static void info(string line)
        {
            Trace.WriteLine(String.Format("Pb: {0}", line));
        }

        /// <summary>
        /// Debug messages are dropped: the body does nothing with the line.
        /// </summary>
        public static void debug(string line)
        {
        }

        /**
         * A wrapper around the Sleep function to make it easier to completely
         * turn off sleeps.
         */
        public static void sleep(int ms)
        {
            Thread.Sleep(ms);
        }
    }
}
