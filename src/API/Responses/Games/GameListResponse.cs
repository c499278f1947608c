/*
 * Typed list of games; all behavior comes from GameDataListType.
 */
namespace Valtelor.Services.Responses.Games {
    public class GameListResponse : GameDataListType<GameResponse> { }
}
