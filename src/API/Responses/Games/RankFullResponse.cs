/*
 * Holds a set of ranking lists. The list starts empty, and the getter routes it through
 * returnEmptyListIfNull in case it is set to null.
 */
using System.Collections.Generic;

namespace Valtelor.Services.Responses.Games {

    public class RankFullResponse : ValtelorResponse {

        // children
        public List<RankListResponse> rankings = new List<RankListResponse>();

        // safe getters

        public List<RankListResponse> getRankings() { return returnEmptyListIfNull(rankings); }
    }

}
