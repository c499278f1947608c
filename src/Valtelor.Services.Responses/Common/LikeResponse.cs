/*
 * Records one like as the account that gave it.
 */
namespace Valtelor.Services.Responses.Common
{
	public class LikeResponse : ValtelorSimpleResponse
	{
		public AccountShortResponse account;
	}
}
