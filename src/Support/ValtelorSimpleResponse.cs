using System;
using System.Collections.Generic;

using Valtelor.Services.Responses.Common;

namespace Valtelor.Services.Responses {
	/// <summary>
	/// Null-tolerant getters shared by all responses. Deserialized fields can be null even where a
	/// field initializer exists.
	/// </summary>
	public abstract class ValtelorSimpleResponse {
		//Since Java handles null casting through Gson parsing, we need to create these methods to simulate the same behavior so we do not break when referencing a null value.
		protected String returnEmptyStringIfNull(String toCheck) {
			return (toCheck == null) ? String.Empty : toCheck;
		}

		/// <summary>
		/// Null, "", "abc", or a value past long's range all give 0, because TryParse sets its out
		/// value to 0 on failure. "42" gives 42.
		/// </summary>
		protected long returnZeroIfNull(String toCheck) {
			if (toCheck == null) {
				return 0;
			}
			long toReturn = 0;
			long.TryParse(toCheck, out toReturn);
			return toReturn;
		}

		/// <summary>
		/// A non-null list is returned as is, not copied. A null one gets a fresh empty list each
		/// call, and adding to it is not stored.
		/// </summary>
		protected List<T> returnEmptyListIfNull<T>(List<T> toCheck) {
			return (toCheck == null) ? new List<T>() : toCheck;
		}

		/// <summary>
		/// Unlike the list overload, this always builds a new list, so changes never reach the
		/// array.
		/// </summary>
		protected List<T> returnEmptyListIfNull<T>(T[] toCheck) {
			return (toCheck == null) ? new List<T>() : new List<T>(toCheck);
		}

		/// <summary>
		/// When names repeat, the later entry wins. Null names and values become "" through the
		/// getters.
		/// </summary>
		protected Dictionary<String, String> returnEmptyDictIfNull(List<NameStringValueResponse> toCheck) {
			Dictionary<String, String> toReturn = new Dictionary<String, String>();
			if(toCheck != null) {
				foreach(NameStringValueResponse nameStringValueResponse in toCheck) {
					toReturn[nameStringValueResponse.getName()] = nameStringValueResponse.getValueString();
				}
			}
			return toReturn;
		}

		protected DateTime TStoDT (long timeStamp)
		{
			// The Unix epoch. The timestamp is taken as milliseconds, not seconds.
			System.DateTime dtDateTime = new DateTime (1970, 1, 1, 0, 0, 0, 0);
			// The base value has Kind Unspecified, which ToLocalTime treats as UTC. So 86400000
			// becomes 1970-01-02 00:00 UTC, shown in local time. Values beyond DateTime's range
			// throw ArgumentOutOfRangeException.
			dtDateTime = dtDateTime.AddMilliseconds (timeStamp).ToLocalTime ();
			return dtDateTime;
		}
	}
}
