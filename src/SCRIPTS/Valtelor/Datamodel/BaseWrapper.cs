/*
 * Empty serializable base shared by AdWrapper and MissionWrapper.
 */
using System;

namespace Valtelor
{
    [Serializable]
    public abstract class BaseWrapper
    {
        protected BaseWrapper()
        {
        }
    }
}
