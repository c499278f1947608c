/*
 * Typed list of packs; GameDataListType supplies everything.
 */
using P31.Utilities;

namespace Valtelor.Services.Responses.Games {
    public class PackListResponse : GameDataListType<PackResponse> { }
}
