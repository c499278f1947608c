/*
 * Exception that holds an HTML error body in HTML, which only the string constructor sets. API,
 * StatusCode and Params are filled by callers afterwards, and ToString prints all four for
 * logging.
 */
using System;

namespace Valtelor.Services.Exceptions
{
	public class ValtelorHTMLException : Exception
	{
		public ValtelorHTMLException ()
		{
		}

		public ValtelorHTMLException (string error)
		{
			this.HTML = error;
		}

		public string API { get; set; }
		public string HTML { get; set; }
		public string StatusCode{ get; set; }
		public string Params{ get; set; }

		public override string ToString ()
		{
			return string.Format ("[ValtelorHTMLException: API={0}, Params={3}, StatusCode={2}, HTML={1}]", API, HTML, StatusCode, Params);
		}
	}
}
