/*
 * Typed list of missions built on GameDataListType, with nothing added.
 */
namespace Valtelor.Services.Responses.Games {
    public class MissionListResponse : GameDataListType<MissionResponse> { }
}
