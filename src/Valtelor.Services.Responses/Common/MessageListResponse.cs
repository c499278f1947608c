using Valtelor.Services.Responses.Games;

namespace Valtelor.Services.Responses.Common
{
	//This object has a type property in Java due to an error in Jackson. This is no longer needed in Unity.
	public class MessageListResponse : GameDataListType<MessageResponse> {

	}
}
