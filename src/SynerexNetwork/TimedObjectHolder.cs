/*
 * Pairs an object with a time-to-live and reports whether it has expired.
 */
namespace Synerex
{
	public class TimedObjectHolder
	{
		private object obj;
		private float ttl;
		private float startTime;
		private float lastUpdate;

		public TimedObjectHolder (object obj, float ttl, float now)
		{
			this.Obj = obj;
			this.TTL = ttl;
			this.StartTime = now;
			this.LastUpdate = now;
		}

		public object Obj {
			get {
				return this.obj;
			}
			set {
				this.obj = value;
			}
		}

		public float TTL {
			get {
				return this.ttl;
			}
			set {
				this.ttl = value;
			}
		}

		public float StartTime {
			get {
				return this.startTime;
			}
			set {
				this.startTime = value;
			}
		}

		public float LastUpdate {
			get {
				return this.lastUpdate;
			}
			set {
				this.lastUpdate = value;
			}
		}

		public bool TimedOut(float timestamp)
		{
			// Expiry is measured from StartTime, not LastUpdate, and is strict: with start 10 and
			// ttl 5, a timestamp of 15 is not timed out but 15.1 is.
			return (timestamp - this.startTime) > this.ttl;
		}
	}
}
