/*
 * Search result whose items are TournamentResponse records, adding nothing.
 */
namespace Valtelor.Services.Responses.Games {
	public class RoundSearchResponse : ValtelorSearchResponse<TournamentResponse> {

	}
	
}
