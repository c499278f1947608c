using System;
namespace Synerex
{
    public class PFConstants
	{
		public const string SYNEREX_HOST = "203.0.113.10";
		public const int SYNEREX_PORT = 9001;
	}

    public class UnderflowException : Exception
    {
        public UnderflowException() : base("Tried to access more data than was available.") { }
    }

}
