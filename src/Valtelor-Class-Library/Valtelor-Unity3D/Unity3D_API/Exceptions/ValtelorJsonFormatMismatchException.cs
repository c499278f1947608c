/*
 * Exception that records a JSON string and the type it was meant to deserialize into. ToString
 * reads ExpectedType.FullName, so ExpectedType has to be set before the exception is printed.
 */
using System;

namespace Valtelor.Services.Exceptions
{
	public class ValtelorJsonFormatMismatchException:Exception
	{
		public ValtelorJsonFormatMismatchException (String json, Type expectedType)
		{
			this.Json = json;
			this.ExpectedType = expectedType;
		}

		public String Json{ get; set; }

		public Type ExpectedType{ get; set; }

		public override String ToString ()
		{
			return string.Format ("[ValtelorJsonFormatMismatchException: ExpectedType={1},Json={0} ]", Json, ExpectedType.FullName);
		}

	}
}
