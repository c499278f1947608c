/*
 * Sends a POST for one consumer album, identified by the required AlbumId.
 */
using UnityEngine;

using Valtelor;

namespace Valtelor
{
	public class GetAlbumRequest : APIRequest
	{
		
        /// <summary>
        /// This constructor sets no album id, so AlbumId stays at 0.
        /// </summary>
        public GetAlbumRequest()
		{
			
        }

        public GetAlbumRequest(long albumId) : base(RequestType.None)
        {
			this.AlbumId = albumId;
			
			
		}

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/consumer/album/get", APIRequest.API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
        }
		//Parameter
		
		[Required]
		[FieldData("albumId")]
		public long AlbumId { get; set; }
		
	}
}
