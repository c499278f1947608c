/*
 * Pairs a DefaultMission with its invite status. The constructor sets only the mission, so
 * InviteStatus keeps its default.
 */
using System;

namespace Valtelor
{
    [Serializable]
    public class MissionWrapper : BaseWrapper
    {
        public MissionWrapper(DefaultMission mission)
        {
            this.Mission = mission;
        }
        public MissionInviteStatus InviteStatus { get; set; }
        public DefaultMission Mission { get; set; }
    }
}
