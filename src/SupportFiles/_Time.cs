/*
 * Gives the current UTC time as whole milliseconds or whole seconds since the Unix epoch.
 */
using UnityEngine;
using System;

namespace Synerex {
	public class _Time {
		public _Time() {
		    
		}
		
		/// <summary>
		/// The cast to long drops the fraction, so 1.9 ms elapsed gives 1.
		/// </summary>
		public static long currentTimeMillis() {
			var jan1_1970 = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
			return (long)(DateTime.UtcNow - jan1_1970).TotalMilliseconds;
		}
		
		public static long currentTimeSeconds() {
			var jan1_1970 = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
			return (long)(DateTime.UtcNow - jan1_1970).TotalSeconds;
		}
	}
}
