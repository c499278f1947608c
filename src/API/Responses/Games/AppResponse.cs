/*
 * Groups an app's messages, missions and profile into one response, with no logic.
 */
using Valtelor.Services.Responses.Common;

namespace Valtelor.Services.Responses.Games {
    public class AppResponse : ValtelorResponse {
        public MessageListResponse messages;
        public MissionListResponse missions;

        public ProfileResponse profile;
    }

}
