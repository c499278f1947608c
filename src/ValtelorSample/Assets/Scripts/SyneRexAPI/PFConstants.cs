using System;
namespace Synerex
{
    public class PFConstants
	{
		public static string SYNEREX_HOST = "203.0.113.10"; // replaced at start by ApplicationSettings.RelayHost/RelayPort
		public static int SYNEREX_PORT = 9001;

		// game-level network ids (BGUtilities net implementation; the UnitInfo.TakeDamage RFC)
		public static class Net
		{
			public const int IMPL_TNET = NetImpl.TNET;
			/// <summary>
			/// A byte constant, so any replacement must stay within 0 to 255.
			/// </summary>
			public const byte DAMAGE_UNIT = 100;
		}
	}

    /// <summary>
    /// For reads that ask for more data than remains.
    /// </summary>
    public class UnderflowException : Exception
    {
        public UnderflowException() : base("Tried to access more data than was available.") { }
    }

}
