/*
 * Lists blocked notification names, serialized by XmlSerializer as a blockedNotifications array of
 * string items; the list starts empty rather than null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Valtelor.Services.Responses.Common {
	[Serializable]
	[XmlRoot("NotificationSettingsResponse")]
	public class NotificationSettingsResponse : ValtelorSimpleResponse {
		[XmlArray("blockedNotifications")]
		[XmlArrayItem(typeof(string))]
		public List<string> blockedNotifications = new List<string>();
	}
}
