using System;
using System.Collections.Generic;

namespace Valtelor.Services.Responses {
	/// <summary>Basic reply of every Valtelor service: valid flag and message.</summary>
	public class ValtelorResponse : ValtelorSimpleResponse {
		public bool valid;
		public string message;

		public string getMessage() { return returnEmptyStringIfNull(message); }
	}

	/// <summary>A reply holding a list of items.</summary>
	public class ValtelorListResponse<T> : ValtelorResponse {
		public List<T> items;
		public int count;

		public List<T> getItems() { return returnEmptyListIfNull(items); }
	}

	/// <summary>A reply holding a page of search results.</summary>
	public class ValtelorSearchResponse<T> : ValtelorResponse {
		public List<T> items;
		public int count;
		public bool hasMoreResults;

		public List<T> getItems() { return returnEmptyListIfNull(items); }
	}

	public class ValtelorSimpleListResponse<T> : ValtelorResponse {
		public List<T> items;
		public int count;

		public List<T> getItems() { return returnEmptyListIfNull(items); }
	}
}

namespace Valtelor.Services.Responses.Games {
	/// <summary>Game data sent to or from the server; action tells what to do with it.</summary>
	public abstract class GameDataType : ValtelorResponse {
		public string action;
	}

	public abstract class PackAndUpGameDataType : GameDataType {
	}

	public class GameDataListType<T> : GameDataType {
		public List<T> items;
		public int count;
		public bool hasMoreResults;

		public List<T> getItems() { return returnEmptyListIfNull(items); }
	}

	/// <summary>Base of things an account posts (scores, tickets).</summary>
	public abstract class PostableType : ValtelorResponse {
	}
}

namespace Valtelor.Services.Responses.Common {
	public class Contact {
		public string email;
	}
}

namespace Valtelor.Services.Responses.Mission {
	public interface IAlbumId { long albumId { get; set; } }

	public interface INoteableId { long noteableId { get; set; } }
}

namespace Valtelor.Services.Responses.Core { }

namespace Valtelor.Models.Leaderboard { }
