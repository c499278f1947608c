/*
 * Holds one game rule in public fields that XmlSerializer reads and writes under the element names
 * given, and builds one from a server RuleResponse. The explicit cast copies ruleId, ruleTypeId
 * and ruleValueType straight from the response's fields and fills the five text fields through the
 * response's get methods.
 */
using System;
using System.Xml.Serialization;
using Valtelor.Services.Responses.Games;

namespace Valtelor
{
    /// <summary>A game rule as stored with DefaultGame (copied from the server's RuleResponse).</summary>
    [Serializable]
    public class RulesData
    {
        [XmlElement("ruleId", Type = typeof(long))]
        public long ruleId;

        [XmlElement("title", Type = typeof(string))]
        public string title;

        [XmlElement("description", Type = typeof(string))]
        public string description;

        [XmlElement("ruleTypeId", Type = typeof(long))]
        public long ruleTypeId;

        [XmlElement("ruleTypeTitle", Type = typeof(string))]
        public string ruleTypeTitle;

        [XmlElement("ruleTypeDescription", Type = typeof(string))]
        public string ruleTypeDescription;

        [XmlElement("ruleValue", Type = typeof(string))]
        public string ruleValue;

        [XmlElement("ruleValueType", Type = typeof(string))]
        public string ruleValueType;

        /// <summary>
        /// Explicit, so the conversion only happens where code writes (RulesData)rule. Each call
        /// builds a new RulesData, so later changes to it do not reach the response.
        /// </summary>
        public static explicit operator RulesData(RuleResponse rule)
        {
            RulesData result = new RulesData();
            result.ruleId = rule.ruleId;
            result.title = rule.getTitle();
            result.description = rule.getDescription();
            result.ruleTypeId = rule.ruleTypeId;
            result.ruleTypeTitle = rule.getRuleTypeTitle();
            result.ruleTypeDescription = rule.getRuleTypeDescription();
            result.ruleValue = rule.getRuleValue();
            result.ruleValueType = rule.ruleValueType;
            return result;
        }
    }
}
