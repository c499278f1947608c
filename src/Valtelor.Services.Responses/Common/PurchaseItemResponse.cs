/*
 * Extends a purchase item with a game type, price, purchase code and limit, quantity and a service
 * action; its getters turn null text into an empty string.
 */
namespace Valtelor.Services.Responses.Common
{
	public class PurchaseItemResponse : PurchaseItemShortResponse
	{
		public string gameType;
		public double price;
		public string purchaseCode;
		public int purchaseLimit;
		public string purchaseType;
		public int quantity;
		public string serviceAction;

		public string getGameType(){
			return returnEmptyStringIfNull(gameType);
		}

		public string getPurchaseCode(){
			return returnEmptyStringIfNull(purchaseCode);
		}

		public string getServiceAction(){
			return returnEmptyStringIfNull(serviceAction);
		}
	}
}
