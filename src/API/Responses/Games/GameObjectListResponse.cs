/*
 * Typed list of game objects, built on GameDataListType with no additions.
 */
using Valtelor.Services.Responses.Common;


namespace Valtelor.Services.Responses.Games {
    public class GameObjectListResponse : GameDataListType<GameObjectResponse> { }
}
