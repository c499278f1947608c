/*
 * Holds a serializable notification counter. ShouldNotify is true when countToNotify is positive
 * and count is a multiple of it: count 6 with 3 notifies, and so does count 0.
 */
using System;
using Valtelor.Services.Responses.Common;

namespace Valtelor
{
    [Serializable]
    public class Prompt {
        public int count;
        public string notification = string.Empty;
        public int countToNotify = 1;

        public bool ShouldNotify() {
            bool ret = false;

            if (countToNotify > 0 && count % countToNotify == 0) {
                ret = true;
            }

            return ret;
        }
    }
}
#pragma warning restore 219, 168
