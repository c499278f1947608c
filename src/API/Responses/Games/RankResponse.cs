/*
 * One ranking entry with its owner, rank text, and score, count and time values.
 */
using P31.Utilities;
using System;
using Valtelor.Services.Responses.Common;

namespace Valtelor.Services.Responses.Games {
    public class RankResponse : ValtelorSimpleResponse {
        public AccountShortResponse owner;
        public string rank;
        public long scoreValue;
        public long updated; // datetime
        public long countValue;
        public long timeValue;   // seconds

        // safe getters
        public string getRank() { return returnEmptyStringIfNull(rank); }
        /// <summary>
        /// Converts the long updated field to a DateTime through TStoDT.
        /// </summary>
        public DateTime getUpdated() { return TStoDT(updated); }
    }
}
