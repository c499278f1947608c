/*
 * Describes a reward or offer: its artwork, text fields, estimated value, redemption code and
 * status, transaction id and ticket reward. The region at the end passes five text fields through
 * returnEmptyStringIfNull.
 */
using Valtelor.Services.Responses.Common;

namespace Valtelor.Services.Responses.Games {
    public class RewardResponse : ValtelorSimpleResponse {
        public AssetShortResponse artwork;
        public string details;
        public double estimatedValue;
        public string finePrint;

        public long offerId;
        public string redemptionCode;
        /// <summary>
        /// redemptionStatus is a plain int, and this class gives no mapping for its values.
        /// </summary>
        public int redemptionStatus;
        public string subTitle;
        public string title;
        public long transactionId;

        public int ticketReward;

        /// <summary>
        /// specialOfferType has no guarded getter, so treat it as possibly null.
        /// </summary>
        public string specialOfferType;

        #region safe getters
        public string getDetails() {
            return returnEmptyStringIfNull(this.details);
        }

        public string getFinePrint() {
            return returnEmptyStringIfNull(this.finePrint);
        }

        public string getRedemptionCode() {
            return returnEmptyStringIfNull(this.redemptionCode);
        }

        public string getSubTitle() {
            return returnEmptyStringIfNull(this.subTitle);
        }

        public string getTitle() {
            return returnEmptyStringIfNull(this.title);
        }
        #endregion
    }
}
