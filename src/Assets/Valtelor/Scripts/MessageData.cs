using System;
using Valtelor.Services.Responses.Common;

// A server message applied to the profile (AppDataHelper.HandleMessage): code, ids "mission,game,pack,...", text, value.
[Serializable]
public class MessageData
{
	public int code;
	public string ids;
	public string message;
	public string updateValue;

	public static explicit operator MessageData(MessageResponse r)
	{
		if (r == null) return null;
		MessageData d = new MessageData();
		d.code = r.code;
		d.ids = r.getIds();
		d.message = r.getMessage();
		d.updateValue = r.getUpdateValue();
		return d;
	}
}
