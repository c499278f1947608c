/*
 * Describes one category with its parent, asset and favourite state.
 */
namespace Valtelor.Services.Responses.Common {
	public class CategoryResponse : ValtelorSimpleResponse {
		public long categoryId;
		public string name;
		public string display;
		public long subCategoryCount;
		/// <summary>
		/// parentId and parent_id are separate fields; nothing copies one into the other, so either
		/// one may stay 0.
		/// </summary>
		public long parentId;
		public long parent_id;
		public string parentName;
		public string description;
		public bool active;
		public AssetShortResponse asset;
		public long favoriteCount;
		public ValtelorSimpleResponse external;
		public long favoriteId;
		public bool favorite;
		public long applicationId;
	}
}
