using System;
using System.Collections.Generic;

namespace Valtelor
{
    /// <summary>
    /// The Valtelor log switches that Extensions.LogDebug/LogInfo/LogWarn/LogError/LogTag consult
    /// (same levels as Synerex.Log; everything off until a level is set).
    /// </summary>
    public static class Logger
    {
        [Flags]
        public enum Level
        {
            NONE = 0x00,
            DEBUG = 0x01,
            INFO = 0x02,
            WARN = 0x04,
            ERROR = 0x08,
            TAG = 0x10,
            ALL = 0x3FF
        }

        public static Level LoggingLevel = Level.NONE;

        /// <summary>Tags that LogTag prints.</summary>
        public static HashSet<string> EnabledTags = new HashSet<string>();

        public static bool TagEnabled(string tag)
        {
            return tag != null && EnabledTags.Contains(tag);
        }
    }
}
