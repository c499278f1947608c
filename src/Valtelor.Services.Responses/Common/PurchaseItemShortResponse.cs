/*
 * Describes an item by name, description, cover and promo assets, a tickets count and assetable
 * and giftable flags; name and description never come back null.
 */
namespace Valtelor.Services.Responses.Common
{
	public class PurchaseItemShortResponse : ValtelorSimpleResponse
	{
		public AssetShortResponse coverAsset;
		public string description;
		public long id;
		public string name;
		public AssetShortResponse promoAsset;
		public int tickets;
		public bool assetable;
		public bool giftable;

		public string getDescription(){
			return returnEmptyStringIfNull(description);
		}

		public string getName(){
			return returnEmptyStringIfNull(name);
		}
	}
}
