/*
 * A search response whose results are PurchaseItemResponse entries; it adds no members.
 */
namespace Valtelor.Services.Responses.Common
{
	public class PurchaseItemListResponse : ValtelorSearchResponse<PurchaseItemResponse>
	{
	}
}
