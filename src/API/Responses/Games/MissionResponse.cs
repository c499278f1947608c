/*
 * Extends the short mission form with games, invite details, rewards, rules, audiences and
 * creatives.
 */
using System.Collections.Generic;
using Valtelor.Services.Responses.Common;

namespace Valtelor.Services.Responses.Games {

    public class MissionResponse : MissionShortResponse {
        public GameListResponse games;
        public string inviteStatus;

        public List<RewardResponse> rewards = new List<RewardResponse>();
        public RuleListResponse rules;

        public List<AudienceResponse> audiences;
        public long missionInviteId;
        public MissionInviteResponse missionInvite;
        public AccountShortResponse invitee;

        public string formatType;

        public List<CreativeResponse> creatives;

        /// <summary>
        /// A null rules wrapper gives a new empty list. The rewards field starts empty, but
        /// audiences and creatives stay null until they are set.
        /// </summary>
        public List<RuleResponse> getRules() { return rules == null ? new List<RuleResponse>() : rules.getItems(); }
    }

}
