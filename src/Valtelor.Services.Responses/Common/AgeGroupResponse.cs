/*
 * Pairs an age-group key with a field named toString; it has no methods.
 */
namespace Valtelor.Services.Responses.Common
{
	public class AgeGroupResponse : ValtelorSimpleResponse {
		public string key;
		public string toString;
	}
}
