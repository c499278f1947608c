/*
 * Carries a user's settings as read from or written to XML: notification settings, suggestion
 * count and time frame, three public-visibility flags, three location-display flags and the
 * suggestion method. Each field's XmlElement name matches the field name, and the root element is
 * named after the class.
 */
using System;
using System.Xml.Serialization;

namespace Valtelor.Services.Responses.Common {
    [XmlRootAttribute("UserSettingsResponse")]
    [Serializable]
    public class UserSettingsResponse : ValtelorSimpleResponse {
        [XmlElement("notifications", typeof(NotificationSettingsResponse))]
        public NotificationSettingsResponse notifications;

        [XmlElement("suggestionCount", typeof(int))]
        public int suggestionCount;

        [XmlElement("suggestionTimeFrame", typeof(int))]
        public int suggestionTimeFrame;


        [XmlElement("publicShowFriendInfo", typeof(bool))]
        public bool publicShowFriendInfo;

        [XmlElement("publicShowGameInfo", typeof(bool))]
        public bool publicShowGameInfo;

        [XmlElement("publicShowProfileInfo", typeof(bool))]
        public bool publicShowProfileInfo;


        [XmlElement("showAsZipcode", typeof(bool))]
        public bool showAsZipcode;

        [XmlElement("showExactLocation", typeof(bool))]
        public bool showExactLocation;

        [XmlElement("showOthersExactLocation", typeof(bool))]
        public bool showOthersExactLocation;

        /// <summary>
        /// Only this string field has a guarded getter below. When their elements are absent, the
        /// bool fields stay false and the int fields stay 0.
        /// </summary>
        [XmlElement("suggestionMethod", typeof(string))]
        public string suggestionMethod;


        /// safe getter
        public string getSuggestionMethod() { return returnEmptyStringIfNull(suggestionMethod); }

    }

}
