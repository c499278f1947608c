/*
 * One rule with its id, type id, titles, descriptions, and a value with its value type. The value
 * itself is kept as a string.
 */
namespace Valtelor.Services.Responses.Games {

    public class RuleResponse : ValtelorSimpleResponse {
        public string description;
        public long ruleId;
        public string ruleTypeDescription;
        public long ruleTypeId;
        public string ruleTypeTitle;
        public string ruleValue;
        public string ruleValueType;
        public string title;

        // safe getters

        public string getDescription() { return returnEmptyStringIfNull(description); }
        public string getRuleTypeDescription() { return returnEmptyStringIfNull(ruleTypeDescription); }
        public string getRuleTypeTitle() { return returnEmptyStringIfNull(ruleTypeTitle); }
        /// <summary>
        /// ruleValue stays text whatever ruleValueType says, so callers convert it themselves.
        /// ruleValueType has no guarded getter.
        /// </summary>
        public string getRuleValue() { return returnEmptyStringIfNull(ruleValue); }
        public string getTitle() { return returnEmptyStringIfNull(title); }
    }
}
