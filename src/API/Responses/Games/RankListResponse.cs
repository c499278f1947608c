/*
 * One leaderboard: ranked entries from the base list, plus its mode, type, sort field and a
 * separate userRank entry.
 */
namespace Valtelor.Services.Responses.Games {
    public class RankListResponse : ValtelorSimpleListResponse<RankResponse> {
        public string app;

        public string leaderboardMode;
        public string rankType;
        public string sortField;

        public RankResponse userRank;

        // safe getters
        public string getApp() { return returnEmptyStringIfNull(app); }
    }

}
