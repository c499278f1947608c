/*
 * Names a billable entity and links the ProfileShortResponse responsible for it.
 */
namespace Valtelor.Services.Responses.Common {
	public class BillableEntityShortResponse : ValtelorSimpleResponse {
		public long billableEntityId;
		public string name;
		public ProfileShortResponse responsible;
	}
}
