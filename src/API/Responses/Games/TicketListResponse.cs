/*
 * Ticket results carried through the generic search response, adding nothing.
 */
namespace Valtelor.Services.Responses.Games {
    public class TicketListResponse : ValtelorSearchResponse<TicketResponse> { }
}
