/*
 * Index/value pair whose JSON keys are idx and val, mapped by JsonProperty.
 */
using Valtelor.Services.Responses;



[System.Serializable]
public class IndexValueResponse : ValtelorSimpleResponse {
	[Newtonsoft.Json.JsonProperty("idx")]
	public string index;
	
	[Newtonsoft.Json.JsonProperty("val")]
	public string value;

}
