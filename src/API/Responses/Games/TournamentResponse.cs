/*
 * Links a mission, game, pack and level into one round entry. It has no base class, so it has no
 * guarded getters.
 */
namespace Valtelor.Services.Responses.Games {

    public class TournamentResponse {
        public long missionId;
        public string missionTitle;
        public long gameId;
        public long packId;
        public string packTitle;
        public GameLevelResponse level;
        public int acceptedCount;
        public int minimumToPlay;
    }

}
