/*
 * Typed list of rules built on GameDataListType, with nothing added.
 */
namespace Valtelor.Services.Responses.Games {
    public class RuleListResponse : GameDataListType<RuleResponse> { }
}
