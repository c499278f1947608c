/*
 * Stores text fetched by request and converts it to UTF-8 bytes when saved. GetString returns the
 * text only once the status is COMPLETE, so SetString alone does not make it readable.
 */
using System;
using System.Text;

namespace Valtelor {
	[Serializable]
	public class StringAsset : ValtelorAsset
	{
		public StringAsset()
		{
			fileExtension = "txt";
		}

		public StringAsset(string url) : base(url)
		{
			fileExtension = "txt";
		}

		public override byte[] ConvertDataToByteArray (object obj)
		{
			string text = (string)obj;
			
			byte[] bytes = null;
			if(text != null) bytes = Encoding.UTF8.GetBytes(text);
			
			return bytes;
		}

		public override void SetDataFromRequest (APIRequest request)
		{
			actualData = request.Response;
		}

		public string GetString()
		{
			return (string)GetData();
		}

		public void SetString(string data)
		{
			actualData = data;
		}
	}
}
