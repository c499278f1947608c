/*
 * Sends a POST to the flag endpoint, reporting one object by its type name and id, with an
 * optional description.
 */
namespace Valtelor 
{
	public class FlagObjectRequest : APIRequest
	{
        /// <summary>
        /// Chains to the main constructor with FlagObjectType.NOT_USED and id 0L; both keep those
        /// values until the caller sets them.
        /// </summary>
        public FlagObjectRequest()
			: this(FlagObjectType.NOT_USED, 0L)
		{

		}

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/flag", APIRequest.API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
        }

        public FlagObjectRequest(FlagObjectType objectType, long objectId) : base(RequestType.None)
		{
			// The enum name is sent as text, so NOT_USED becomes "NOT_USED".
			ItemBeingFlaggedType = objectType.ToString();
			ItemBeingFlaggedId = objectId;
		}
		
		//Parameters
		
		[FieldRequiresValidation(null, "")]
		[Required]
		[FieldData("itemBeingFlaggedType")]
		public string ItemBeingFlaggedType { get; set; }
		
		/// <summary>
		/// The validation tag lists null and 0, and 0 is the id the parameterless constructor
		/// leaves in place.
		/// </summary>
		[FieldRequiresValidation(null, 0)]
		[Required]
		[FieldData("itemBeingFlaggedId")]
		public long ItemBeingFlaggedId { get; set; }
		
		[FieldData("flagDescription")]
		[Optional]
		[DefaultValue("")]
		[IgnoreOnValues(null, "")]
		public string FlagDescription { get; set; }
	}
}
