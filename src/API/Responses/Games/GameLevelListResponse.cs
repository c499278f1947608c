/*
 * Typed list of game levels; all behavior comes from GameDataListType.
 */
namespace Valtelor.Services.Responses.Games {
    public class GameLevelListResponse : GameDataListType<GameLevelResponse> { }
}
