/*
 * Exception that holds a raw response matching no expected format. The parameterless constructor
 * leaves Response null, and string.Format prints that as empty in ToString.
 */
using System;

namespace Valtelor.Services.Exceptions
{
	public class ValtelorUnknownResponseFormatException:Exception
	{
		public ValtelorUnknownResponseFormatException ()
		{
		}

		public ValtelorUnknownResponseFormatException (String response)
		{
			this.Response = response;
		}

		public String Response{ get; set; }

		public override String ToString ()
		{
			return string.Format ("[UnknownResponseFormatException: Response={0}]", Response);
		}
	}
}
