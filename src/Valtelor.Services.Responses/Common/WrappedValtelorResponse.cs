/*
 * Wraps one item of type T together with a type string and a message list.
 */
namespace Valtelor.Services.Responses.Common
{
	public class WrappedValtelorResponse<T> : ValtelorResponse
	{
		public T item;
		public string type;
		public MessageListResponse messages;

		public string getType(){
			return returnEmptyStringIfNull(type);
		}
	}
}
