/*
 * Search result whose items are short mission records, with nothing added.
 */
namespace Valtelor.Services.Responses.Games {
	public class MissionSearchResponse : ValtelorSearchResponse<MissionShortResponse> {

	}

}
