/*
 * One postable ticket: owner and sender accounts, action type, count, used amount, object id,
 * purchase item, receipt token, and a custom message and asset.
 */
using System.Xml.Serialization;
using Valtelor.Services.Responses.Common;

namespace Valtelor.Services.Responses.Games {
    public class TicketResponse : PostableType {
        public long accountId;

        public string actionType;

        public long count;

        public AssetShortResponse customAsset;

        public string customMessage;

        public long id;

        public long objectId;

        public PurchaseItemShortResponse purchaseItem;

        public string receiptToken;

        public AccountShortResponse sender;

        public string type;

        public long used;

        #region safe getters
        /// <summary>
        /// Only the custom message and the receipt token get getters that go through
        /// returnEmptyStringIfNull.
        /// </summary>
        public string getCustomMessage() {
            return returnEmptyStringIfNull( this.customMessage );
        }

        public string getReceiptToken() {
            return returnEmptyStringIfNull( this.receiptToken );
        }
        #endregion
    }
}
