/*
 * Typed list of scores; GameDataListType supplies everything.
 */
namespace Valtelor.Services.Responses.Games {
    public class ScoreListResponse : GameDataListType<ScoreResponse> { }
}
