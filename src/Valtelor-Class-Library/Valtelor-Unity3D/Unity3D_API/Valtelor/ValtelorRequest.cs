/*
 * Defines the base type for every API call and the form and signing machinery behind it. The
 * constructor applies attribute defaults, then overwrites them with current app, session and
 * location values. A subclass's Initialize sets API. GenerateRequest runs PrepareRequest, which
 * turns attributed properties into WebFormTable entries, then starts a WWW as a signed form POST
 * or as a GET with a query string. IsValid and Validate check attribute rules first. ReadyResponse
 * copies the finished WWW result and sets ResponseReady, which releases APICoroutine to raise the
 * completion or error event. Every event handler is cleared after it fires.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Reflection;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Valtelor.Services.Exceptions;

namespace Valtelor
{
	/// <summary>
	/// Holds one file upload for the multipart POST form. A null mimeType keeps the octet-stream
	/// default.
	/// </summary>
	public class BinaryData
	{
		public byte[] 	data;
		public string 	fileName;
		public string 	mimeType = "application/octet-stream";

		public BinaryData (byte[] data, string fileName, string mimeType)
		{
			this.data 		= data;
			this.fileName	= fileName;	
			if (mimeType != null) {
				this.mimeType = mimeType;
			} 
		}
	}
	
	public class APIRequest
	{
		/// <summary>
		/// These are static and every constructor overwrites them from app settings, so they are
		/// shared by all requests. Subclasses read API_VERSION in Initialize to build their API
		/// paths.
		/// </summary>
		public static string HOST		= "https://test.valtelor.com";
		public static string API_VERSION = "3.0";
		
		/// <summary>
		/// Occurs on successful request
		/// </summary>
		public event Action<APIRequest> OnRequestCompletion;
		
		/// <summary>
		/// Occurs when error is returned from request
		/// </summary>
		public event Action<APIRequest> OnRequestError;
		
		/// <summary>
		/// Occurs when the request begins
		/// </summary>
		public event Action<APIRequest> OnRequestBegin;
		
		/// <summary>
		/// Occurs when the request has ended
		/// </summary>
		public event Action<APIRequest> OnRequestEnd;
		
		/// <summary>
		/// Occurs when the request fails to due to no connectivity or other networking issue
		/// </summary>
		public event Action<APIRequest> OnRequestFailed;
		
		/// <summary>
		/// Occurs when the request is validated but holding off on completion
		/// </summary>
		public event Action<APIRequest> OnRequestBypassed;

		/// <summary>
		/// Occurs when the request does not pass validation
		/// </summary>
		public event Action<APIRequest> OnRequestInvalid;

		/// <summary>
		/// Initialize this instance and sets the API, RequirserValidIdentifier
		/// </summary>
		public virtual void Initialize ()
		{
			
		}
		
		/// <summary>
		/// Holds the unhashed string that CreatePostHeaders signs. It is only built for POST
		/// requests.
		/// </summary>
		protected string			SignedURL {
			get;
			set;
		}

		protected const string EMPTY_STRING = "";

		/// <summary>
		/// FieldData gives the form key. Required and FieldRequiresValidation(null) make Validate
		/// reject a null value.
		/// </summary>
		[FieldData ("deviceId")]
		[FieldRequiresValidation (null)]
		[Required]
		public string DeviceID {
			get;
			set;
		}

		/// <summary>
		/// Optional together with IgnoreOnValues(0L) makes PrepareRequest leave accountId out of
		/// the form whenever the value is 0. The boxed 0L matches because both values are long,
		/// whereas an int 0 would not.
		/// </summary>
		[Optional (0L)]
		[FieldData ("accountId")]
		[IgnoreOnValues (0L)]
		public long AccountID {
			get;
			set;
		}

		/// <summary>
		/// The "1.0" default is replaced by API_VERSION in the constructor. Validate rejects null
		/// or an empty string.
		/// </summary>
		[FieldData ("version")]
		[Required]
		[FieldRequiresValidation (null, EMPTY_STRING)]
		[DefaultValue ("1.0")]
		public String Version {
			get;
			set;
		}

		[Required]
		[FieldData ("gameType")]
		[DefaultValue (EMPTY_STRING)]
		[FieldRequiresValidation (null, EMPTY_STRING)]
		public string GameType {
			get;
			set;
		}
		

		/// <summary>
		/// long.MinValue acts as the unset marker: it is both the default and an ignored value. As
		/// a result, customId is only sent after another value is assigned.
		/// </summary>
		[FieldData ("customId")]
		[IgnoreOnValues (long.MinValue)]
		[DefaultValue (long.MinValue)]
		[Optional]
		public long CustomID {
			get;
			set;
		}

		/// <summary>
		/// This property has no IgnoreOnValues, so it is always sent, as 1 or 0.
		/// </summary>
		[Optional]
		[DefaultValue (false)]
		[FieldData ("returnNulls")]
		public bool ReturnNulls {
			get;
			set;
		}

		/// <summary>
		/// Required only rejects null, and a boxed double never is null, so 0.0 passes Validate.
		/// </summary>
		[Required]
		[DefaultValue (0.0)]
		[FieldData ("latitude")]
		public double Latitude {
			get;
			set;
		}

		[DefaultValue (0.0)]
		[Required]
		[FieldData ("longitude")]
		public double Longitude {
			get;
			set;
		}

		/// <summary>
		/// Carries no FieldData, so it is never sent. The constructor replaces the default with the
		/// host from app settings.
		/// </summary>
		[DefaultValue ("http://www.valtelor.com")]
		public string Host {
			get;
			set;
		}

		[Optional]
		[DefaultValue (EMPTY_STRING)]
		[FieldData ("appKey")]
		public string AppKey {
			get;
			set;
		}

		/// <summary>
		/// Holds the endpoint path set by a subclass's Initialize. It is appended to Host to form
		/// URL and placed in the POST signature.
		/// </summary>
		public string API {
			get;
			set;
		}

		[XmlIgnore]
		private Dictionary<string,byte> 	doURLEncoding = new Dictionary<string, byte>();

		[XmlIgnore]
		public bool SaveOffline { get; set; }

		[XmlIgnore]
		public string OfflineFile { get; set; }

		[XmlIgnore]
		public string OfflineFolder {
			get;
			protected set;
		}

		/// <summary>
		/// The WWW in flight. IsRequestDone disposes it and sets it to null once the request is
		/// done.
		/// </summary>
		[XmlIgnore]
		private WWW WebRequest { get; set; }
		[XmlIgnore]
		public Hashtable WebFormHeaders { get; set; }
		/// <summary>
		/// Maps field name to value and is filled by PrepareRequest. A later write to the same key
		/// replaces the earlier one.
		/// </summary>
		[XmlIgnore]
		public Dictionary<string,object> WebFormTable = new Dictionary<string, object>();
		[XmlIgnore]
		public Dictionary<string, BinaryData> WebFormBinaryTable = new Dictionary<string, BinaryData>();
		[XmlIgnore]
		public string WebFormBody { get; private set; }
		[XmlIgnore]
		public WWWForm WebForm { get; set; }
		/// <summary>
		/// Caches the URL. An empty value means it is computed from Host and API on the next read.
		/// </summary>
		string url = string.Empty;

		/// <summary>
		/// The getter builds Host + API only while the cache is null or empty. After that first
		/// read, changing Host or API has no effect unless URL is set to empty again.
		/// </summary>
		public string URL {
			get {
				if (string.IsNullOrEmpty(url))
				{
					url = Host + API;
				}
				return url;
			}
			set {
				url = value;
			}
		}

		/// <summary>
		/// Chooses between a signed form POST and a plain GET with a query string in
		/// GenerateRequest.
		/// </summary>
		public bool IsPost = true;
		
		public bool RequiresValidIdentifier  {
			get;
			set;
		}

		[XmlIgnore]
		public object InternalData { 
			get;
			set; 
		}

		[XmlIgnore]
		public object ExternalData { 
			get; 
			set; 
		}

		/// <summary>
		/// True only when the WWW has finished, ReadyResponse has run, and both handlers are null.
		/// APICoroutine sets them to null after dispatching, and they are also null if none was
		/// ever attached.
		/// </summary>
		[XmlIgnore]
		public bool		IsDone {
			get {
				return RequestDone && ResponseReady && OnRequestCompletion == null && OnRequestError == null;
			}
		}

		/// <summary>
		/// Returns true when no WWW exists, including after IsRequestDone has disposed it.
		/// </summary>
		[XmlIgnore]
		public bool RequestDone {
			get
			{
				if (WebRequest == null)
				{
					return true;
				}
				return WebRequest.isDone;
			}
		}
		
		[XmlIgnore]
		public bool ProcessingResponse { get; set;}
		
		[XmlIgnore]
		public bool ResponseReady { get; set; }
		
		public APIRequest () : this (RequestType.None)
		{
			
		}

		/// <summary>
		/// SetDefaults must run first because it assigns every property that has a DefaultValue.
		/// The assignments after it then replace those defaults, including Host and Version, with
		/// the current settings. This requires the APIHandler, MenuManager and LocationContainer
		/// instances to exist.
		/// </summary>
		public APIRequest (RequestType type)
		{
			this.requestType 		= type;
			SetDefaults();
			this.Host 				= APIHandler.Instance.AppSettings.HostMachine;
			APIRequest.HOST			= APIHandler.Instance.AppSettings.HostMachine;
			this.GameType 			= MenuManager.Instance.AppSettings.GameType;
			this.AccountID 			= MenuManager.Instance.LoginAccountId;
			this.DeviceID 			= MenuManager.Instance.UniqueDeviceID;
			this.Latitude 			= LocationContainer.Instance.LastLatitude;
			this.Longitude 			= LocationContainer.Instance.LastLongitude;
			APIRequest.API_VERSION	= MenuManager.Instance.AppSettings.apiVersion;
			this.Version			= API_VERSION;
			this.AppKey 			= APIHandler.Instance.AppSettings.AppKey;
		}

		public RequestType 			requestType {
			get;
			set;
		}
		
		[XmlIgnore]
		public bool 				HasError {
			get;
			set;
		}

		public string 				Response {
			get;
			set;
		}
		
		[XmlIgnore]
		public Texture2D 			ResponseTexture {
			get;
			set;
		}
		
		[XmlIgnore]
		public AudioClip 			ResponseAudio {
			get;
			set;
		}
		
		[XmlIgnore]
		public byte[]				ResponseBytes {
			get;
			set;
		}
		
		/// <summary>
		/// These flags choose how ReadyResponse reads the body. An image takes precedence over
		/// sound, and when neither is set the body is read as text.
		/// </summary>
		public bool expectsImage;
		public bool expectsSound;
		
		/// <summary>
		/// Static, so one flag is shared across all requests and only one of them decodes into a
		/// texture at a time. SoundLock plays the same role for audio.
		/// </summary>
		[XmlIgnore]
		private static bool TextureLock;
		
		[XmlIgnore]
		private static bool SoundLock;
		
		/// <summary>
		/// Coroutine that waits one end of frame and then copies the WWW result. On error, Response
		/// holds the error text and HasError is true. On success, Response, ResponseTexture or
		/// ResponseAudio is filled. Every path sets ResponseReady, which releases APICoroutine.
		/// </summary>
		public IEnumerator ReadyResponse (object unused = null)
		{
			// Without a WWW, the request is treated as an error with an empty Response and marked
			// ready at once.
			if (WebRequest == null)
			{
				if(APIHandler.Instance.LogApiCalls)
					Debug.Log("OMG wtf just happened... the WWW object is null!");
				ProcessingResponse	= true;
				Response		= string.Empty;
				HasError		= true;
				ResponseReady	= true;
				yield break;
			}
			else if (!WebRequest.isDone)
			{
				if(APIHandler.Instance.LogApiCalls)
					Debug.Log("Sir, we have a problem...");
			}
			
			ProcessingResponse = true;
				
			yield return new WaitForEndOfFrame();

			if (WebRequest.error != null)
			{
				Response		= WebRequest.error;
				HasError		= true;
			}
			else
			{
				// Clears the previous results so that a reused request does not keep stale data.
				HasError 		= false;
				Response 		= null;
				ResponseTexture = null;
				ResponseAudio 	= null;
				
				if (expectsImage)
				{
					if (!TextureLock)
					{
						TextureLock = true;
						// Copies the image into a new texture without mipmaps through
						// LoadImageIntoTexture, then destroys the temporary texture that WWW
						// returned.
						Texture2D tex = WebRequest.texture;
						ResponseTexture = new Texture2D (tex.width, tex.height, tex.format, false);
						WebRequest.LoadImageIntoTexture (ResponseTexture);
						GameObject.DestroyImmediate (tex);
						TextureLock = false;
					}
					else
					{
						yield return new WaitForSeconds(0.1f);
					}
				}
				else if (expectsSound)
				{
					if (!SoundLock)
					{
						SoundLock = true;
						ResponseAudio = WebRequest.GetAudioClip(false, false, AudioType.UNKNOWN);
						// The clip is named after the cached url field, and the raw bytes are kept
						// alongside it.
						ResponseAudio.name = url;
						ResponseBytes = WebRequest.bytes;
						SoundLock = false;
					}
					else
					{
						yield return new WaitForSeconds(0.1f);
					}
				}
				else 
				{
					Response 		= WebRequest.text;
					if(APIHandler.Instance.LogApiResponses)
						Debug.Log(string.Format("API: {0} Response: {1}", API, Response.ToString()));
				}
				
				// Image and sound responses leave Response null, so it is set to empty to keep it
				// non-null on success.
				if (Response == null)
				{
					Response = string.Empty;
				}
			}
				
			ResponseReady = true;
		}

		[XmlIgnore]
		public InvalidType 				InvalidCode {
			get;
			private set;
		}

		[XmlIgnore]
		public string 				InvalidMessage {
			get;
			private set;
		}

		#region Params
		
		/// <summary>
		/// Appends each argument's ToString to the list.
		/// </summary>
		protected void AddParamsToList<T> (ref List<string> list, params T[] data)
		{
			foreach (T s in data)
			{
				list.Add (s.ToString ());
			}
		}
		
		/// <summary>
		/// Returns variable unless it is null or empty, in which case it joins the list with
		/// commas. For example, "" with the list ["a","b"] gives "a,b".
		/// </summary>
		protected string ListToString (string variable, ref List<string> list)
		{
			string result = variable;
			
			if (string.IsNullOrEmpty (variable))
				result = string.Join (",", list.ToArray ());
			
			return result;
		}
		#endregion

		/// <summary>
		/// Deserializes Response with Json.NET. On any exception it logs and returns default(T),
		/// which is null for reference types, so callers must check the result.
		/// </summary>
		public T GetResponse<T> ()
		{
			T result = default (T);
			string input = Response;
			try {
				result = Newtonsoft.Json.JsonConvert.DeserializeObject<T> (input);
			} catch (Exception e) {
				Debug.LogError (e.Message);
				Debug.LogError (e.InnerException);

				if (APIHandler.Instance.LogApiResponses) {
					Debug.LogError (Response);
				}
			}

			return result;
		}

		/// <summary>
		/// Returns default(T) when the stored object is null or not a T. GetInternalData works the
		/// same way.
		/// </summary>
		public T GetExternalData<T> ()
		{
			T result = default (T);
			
			if (ExternalData is T)
			{
				result = (T)ExternalData;
			}
			
			return result;
		}

		public T GetInternalData<T> ()
		{
			T result = default (T);
			
			if (InternalData is T)
			{
				result = (T)InternalData;
			}
			
			return result;
		}
		
		/// <summary>
		/// Null or empty names are ignored, and repeating a name has no extra effect.
		/// </summary>
		public void URLEncode (string field)
		{
			if (string.IsNullOrEmpty (field))
				return;
			
			doURLEncoding [field] = 0;
		}
		
		/// <summary>
		/// Once the request is done, the WWW is disposed and set to null, so later RequestDone
		/// reads return true without touching it.
		/// </summary>
		public static bool IsRequestDone (APIRequest request)
		{
			bool result = request.IsDone;
			
			if (result && request.WebRequest != null)
			{
				request.WebRequest.Dispose();
				request.WebRequest = null;
			}
			
			return result;
		}

		protected void AddFieldData (string field, object data)
		{
			WebFormTable [field] = data;
		}

		protected void AddBinaryData (string field, byte[] data, string fileName, string mimeType)
		{
			WebFormBinaryTable [field] = new BinaryData (data, fileName, mimeType);
		}

		/// <summary>
		/// Uses reflection over the runtime type's public properties, including a subclass's. Each
		/// DefaultValue must match its property's type or SetValue throws.
		/// </summary>
		protected void SetDefaults ()
		{
			Type t = this.GetType ();
			PropertyInfo[] pinfos = t.GetProperties ();
			
			foreach (PropertyInfo info in pinfos)
			{
				if (Attribute.IsDefined (info, typeof(DefaultValue)))
				{
					DefaultValue defaultValue = (DefaultValue)Attribute.GetCustomAttribute (info, typeof(DefaultValue));
					info.SetValue (this, defaultValue.Value, null);
				}
			}
		}

		/// <summary>
		/// Prepares all data for the request, must be called before request is called.
		/// Request is not ready for validation till all parameters are added.
		/// Request is not ready for sending if its not valid.
		/// </summary>
		public virtual void PrepareRequest ()
		{
			// Reflects over the runtime type, so subclass properties with FieldData or BinaryData
			// are sent along with the base ones.
			Type t = this.GetType ();
			PropertyInfo[] pinfos = t.GetProperties ();
			
			foreach (PropertyInfo info in pinfos)
			{
				// Properties without attributes, such as InternalData, are never sent.
				object[] attributes = info.GetCustomAttributes (true);

				if (attributes == null || attributes.Length == 0) 
				{
					continue;
				}

				object data = info.GetValue (this, null);
				
				if (Attribute.IsDefined (info, typeof(FieldDataAttribute)))
				{
					FieldDataAttribute att = (FieldDataAttribute)Attribute.GetCustomAttribute (info, typeof(FieldDataAttribute));

					bool add = true;

					// A value is skipped only if the property is both Optional and IgnoreOnValues.
					// For example, AccountID 0L equals the ignore value 0L, so add becomes false.
					// A value that cannot be compared also drops the field.
					if(Attribute.IsDefined(info, typeof(Optional)) && Attribute.IsDefined(info, typeof(IgnoreOnValues)))
					{
						IgnoreOnValues ignore = (IgnoreOnValues)Attribute.GetCustomAttribute(info, typeof(IgnoreOnValues));

						foreach(object obj in ignore.IgnoreValues)
						{
							try
							{
								if(data == null)
								{
									add &= obj != null;
								}
								else
								{ 
									add &= !data.Equals(obj);
								}
							}
							catch (Exception e)
							{
								add = false;
								if(APIHandler.Instance.LogApiCalls)
									Debug.LogError(string.Format("The ignore value: {0} can not be checked with the property: {1}", obj == null ? "null" : obj.ToString(), info.Name));
								Debug.LogError (e.Message);
								Debug.LogError (e.StackTrace);
								Debug.LogError (e.InnerException);
							}
						}
					}

					if(!add)
						continue;

					// Bools become 1 or 0 before ToString, so true is sent as "1" rather than
					// "True".
					if(data is bool || data is Boolean)
					{
						data = ((bool)data) ? 1 : 0;
					}

					// WebFormTable is not cleared here, so an entry added on an earlier call stays
					// even if the field is skipped on this one.
					AddFieldData (att.FieldName, data);
				}
				
				// The property value is cast to byte[], and the file name and MIME type come from
				// the attribute.
				if (Attribute.IsDefined (info, typeof(BinaryDataAttribute)))
				{
					BinaryDataAttribute att = (BinaryDataAttribute)Attribute.GetCustomAttribute (info, typeof(BinaryDataAttribute));
					bool add = true;

					if(Attribute.IsDefined(info, typeof(Optional)) && Attribute.IsDefined(info, typeof(IgnoreOnValues)))
					{
						IgnoreOnValues ignore = (IgnoreOnValues)Attribute.GetCustomAttribute(info, typeof(IgnoreOnValues));
						
						foreach(object obj in ignore.IgnoreValues)
						{
							add &= !data.Equals(obj);
						}
					}

					if(!add)
						continue;

					if(data is bool || data is Boolean)
					{
						data = ((bool)data) ? 1 : 0;
					}
					
					AddBinaryData(att.FieldName, (byte[])data, att.FileName, att.MIMEType);
				}
			}
		}

		/// <summary>
		/// Generates the request.
		/// </summary>
		public void GenerateRequest () 
		{
			// GenerateRequest runs PrepareRequest itself, so callers only need to call
			// GenerateRequest.
			PrepareRequest ();
			
			if (IsPost)
			{
				string hostUrl = URL;
				
				// The form must be complete before CreatePostHeaders, because that method copies
				// WebForm.headers and reads their Content-Type.
				WebForm = new WWWForm ();

				foreach (KeyValuePair<string,object> values in WebFormTable)
				{
					// This checks if we should be encoding the string ex: URLEncode;

					string val = values.Value.ToString();
					
					if (doURLEncoding.ContainsKey (values.Key))
					{
						val = WWW.EscapeURL (val);
					}

					WebForm.AddField (values.Key, val);
				}

				foreach (KeyValuePair<string,BinaryData> kvp in WebFormBinaryTable)
				{
					BinaryData bData = kvp.Value;
					WebForm.AddBinaryData (kvp.Key, bData.data, bData.fileName, bData.mimeType);
				}
				
				byte[] data = WebForm.data;	

				CreatePostHeaders ();
				if(APIHandler.Instance.LogApiCalls)
					Debug.Log(hostUrl);

				Dictionary<string,string> headerDic = new Dictionary<string, string>();

				// The WWW constructor takes string headers, so the Hashtable is copied into a
				// Dictionary<string,string>.
				foreach(DictionaryEntry kvp in WebFormHeaders)
				{
					headerDic[kvp.Key.ToString()] = kvp.Value.ToString();
				}

				WebRequest = new WWW (hostUrl, data, headerDic);
			}
			else
			{

				string hostUrl = URL;

				// Builds a query in dictionary order. For example, a URL without "?" and
				// {deviceId=abc, version=3.0} gives URL?deviceId=abc&version=3.0. If the URL
				// already has "?", the parameters are joined on with "&" instead.
				if (WebFormTable.Count > 0) 
				{
					string params_ = "?";
					List<string> paramList = new List<string> ();
		
					foreach (KeyValuePair<string,object> values in WebFormTable) 
					{
						// This checks if we should be encoding the string ex: URLEncode;
						string val = values.Value.ToString ();
						
						if (doURLEncoding.ContainsKey (values.Key)) 
						{
							val = WWW.EscapeURL (val);
						}
						
						paramList.Add (string.Format ("{0}={1}", values.Key, val));
					}
		
					var p = string.Join ("&", paramList.ToArray ());
					if (hostUrl.Contains ("?")) 
					{
						params_ = "&";
					}
					hostUrl = string.Format ("{0}{1}{2}", URL, params_, p);
				}
		

				if(APIHandler.Instance.LogApiCalls)
				{
					Debug.Log("Host: " + APIRequest.HOST);
					Debug.Log(hostUrl);
				}


				WebRequest = new WWW (hostUrl);
			}
		}

		/// <summary>
		/// Copies the form headers, then adds Timestamp, Application-Key and Signature. The signed
		/// string is "POST" + API + "?Application-Key=…&amp;Content-Type=…&amp;Timestamp=…&amp;"
		/// followed by the form fields sorted by name. Binary fields are not part of it.
		/// </summary>
		private void CreatePostHeaders ()
		{
			WebFormHeaders = new Hashtable ();
			
			foreach (DictionaryEntry header in WebForm.headers)
			{
				WebFormHeaders.Add (header.Key, header.Value);
			}
			
			// Gives the current time in milliseconds since the Unix epoch in UTC. The same value
			// goes into the header and the signed string, so both agree.
			long epochTime = (long)(DateTime.UtcNow -  new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
			
			WebFormHeaders.Add ("Timestamp", epochTime.ToString ());
			
			WebFormHeaders.Add ("Application-Key", APIHandler.Instance.AppSettings.AppKey.ToString ());
			
			// Expects WWWForm to have supplied a Content-Type header.
			string contentType = (string)WebFormHeaders ["Content-Type"];
			
			var split = contentType.Split (new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
			
			// Keeps only the part before the first ";". For example, "multipart/form-data;
			// boundary=…" becomes "multipart/form-data", so the random boundary stays out of the
			// signature.
			contentType = split [0];
			
			var SignatureURL = string.Format (
				"POST{0}?Application-Key={1}&Content-Type={3}&Timestamp={2}&",
				API,
				APIHandler.Instance.AppSettings.AppKey,
				epochTime,
					contentType);

			List<string> keys = new List<string> (WebFormTable.Keys);
			// Uses an ordinal sort, so the order is by character code, with uppercase before
			// lowercase. Values get the same escaping as the form so that the signature matches
			// what is sent.
			keys.Sort (string.CompareOrdinal);

			List<string> paramList = new List<string> ();
			
			foreach (string key in keys) 
			{
				// This checks if we should be encoding the string ex: URLEncode;
				string val = WebFormTable [key].ToString ();
				
				if (doURLEncoding.ContainsKey (key))
				{
					val = WWW.EscapeURL (val);
				}
				
				paramList.Add (string.Format ("{0}={1}", key, val));
			}
			
			string p = string.Join ("&", paramList.ToArray ());
			
			SignedURL = string.Format ("{0}{1}", SignatureURL, p);
			
			if(APIHandler.Instance.LogApiCalls)
				Debug.Log("unhashed: " + SignedURL);

			// Signs with Sign, using the key string from APIHandler.Instance.ValtelorYek().
			string Signature = APIRequest.Sign (SignedURL, APIHandler.Instance.ValtelorYek ());

			WebFormHeaders.Add ("Signature", Signature);
			
			if(APIHandler.Instance.LogApiCalls)
				Debug.Log("Signature: " + Signature);
		}

		/// <summary>
		/// Runs the initial check on all parameters to determine if the request is valid.
		/// Should return true if all checks pass
		/// </summary>
		public virtual bool Validate ()
		{
			// Stops at the first failure and records its code and message through
			// SetInvalidMessage. Only properties that carry attributes are checked.
			Type t = this.GetType ();
			PropertyInfo[] pinfos = t.GetProperties ();
			
			foreach (PropertyInfo info in pinfos)
			{
				object[] attributes = info.GetCustomAttributes (true);
				
				if (attributes == null || attributes.Length == 0) 
				{
					continue;
				}
				
				object data = info.GetValue (this, null);
				
				foreach (object att in attributes) {
			
					Required required = att as Required;
					if (required != null && data == null) {
						SetInvalidMessage(InvalidType.REQUIRED_VALUE_NULL, string.Format("The required property {0} had a null value.", info.Name));
						return false;
					}

					// When checkValues is null, this property is invalid whenever the secondary
					// property equals any InvalidValues entry. Otherwise that check applies only
					// while this property equals one of checkValues. This runs once for each
					// attribute on the property, and every run gives the same result.
					if(Attribute.IsDefined(info, typeof(RequiresSecondarValidationAttribute)))
					{
						RequiresSecondarValidationAttribute secondary = (RequiresSecondarValidationAttribute)Attribute.GetCustomAttribute (info, typeof(RequiresSecondarValidationAttribute));

						PropertyInfo secondaryInfo = t.GetProperty(secondary.secondaryProperty);

						if(secondary.checkValues == null)
						{
							foreach(object obj in secondary.InvalidValues)
							{
								object secObj = secondaryInfo.GetValue(this, null);
								if(secObj.Equals(obj))
								{
									SetInvalidMessage(InvalidType.FIELD_SECONDARY_VALIDATION, string.Format("The property {0} requires validation of the property {1} which had a the value {2}", info.Name, secondaryInfo.Name, secObj));
									return false;
								}
								
							}
						}
						else
						{
							foreach(object cObj in secondary.checkValues)
							{
								if(data.Equals(cObj))
								{
									foreach(object obj in secondary.InvalidValues)
									{
										object secObj = secondaryInfo.GetValue(this, null);
										if(secObj.Equals(obj))
										{
											SetInvalidMessage(InvalidType.FIELD_SECONDARY_VALIDATION, string.Format("The property {0} requires validation of the property {1} which had a the value {2}", info.Name, secondaryInfo.Name, secObj));
											return false;
										}
										
									}
								}
							}
						}
					}

					FieldRequiresValidation validation = att as FieldRequiresValidation;
					
					// A null value fails here before any comparison. For example, a GameType of ""
					// equals the invalid "" and returns FIELD_VALIDATION_VALUE.
					if (validation != null)
					{
						if(data == null)
						{
							SetInvalidMessage(InvalidType.FIELD_VALIDATION_NULL, string.Format("The property {0} requires validation and had a null value", info.Name));
							return false;
						}
						
						foreach (object obj in validation.InvalidValues)
						{
							if (data.Equals(obj))
							{
								SetInvalidMessage(InvalidType.FIELD_VALIDATION_VALUE, string.Format("The property {0} requires validation and had a the value {1}", info.Name, data));
								return false;
							}
						}
					}
				}
			}
			
			return true;
		}

		/// <summary>
		/// Determines if the request is valid.
		/// </summary>
		public bool IsValid ()
		{
			// The &= operator does not short-circuit, so Validate runs even after the ID or URL
			// check fails. Only Validate sets InvalidCode and InvalidMessage.
			bool valid = true;

			if (RequiresValidIdentifier)
			{
				valid &= HasValidID ();
			}

			valid &= HasValidURL ();
			valid &= Validate(); 

			return valid;
		}


		/// <summary>
		/// Determines if the request has a valid identifier.
		/// </summary>
		protected virtual bool HasValidID ()
		{
			// Either a non-empty DeviceID or a positive AccountID is enough.
			return 	!string.IsNullOrEmpty (DeviceID) ||
					AccountID > 0;
		}

		/// <summary>
		/// Determines if the request has a valid URL.
		/// </summary>
		private bool HasValidURL ()
		{
			return !string.IsNullOrEmpty (URL);
		}

		private void SetInvalidMessage (InvalidType type, string message)
		{
			InvalidCode = type;
			InvalidMessage = message;
		}
		
		/// <summary>
		/// Polls every end of frame until ReadyResponse sets ResponseReady. On success it deletes
		/// the offline file and raises completion. On error it raises the error handler or, without
		/// one, shows an alert. Handler exceptions are caught and only logged when LogApiCalls is
		/// on. Clearing both handlers afterwards is what lets IsDone become true.
		/// </summary>
		public IEnumerator APICoroutine (object meh = null)
		{
			while (!ResponseReady)
			{
				yield return new WaitForEndOfFrame();
			}
			
			try {
				if (!HasError)
				{
					if(!string.IsNullOrEmpty(OfflineFile))
					{
						// File.Delete does not throw when the file is already gone.
						File.Delete(OfflineFile);
					}

					if (OnRequestCompletion != null)
					{
						OnRequestCompletion (this);
					}
				}
				else if (OnRequestError != null)
				{
					OnRequestError (this);
				}
				else if (MenuManager.Instance.AppSettings.debugMode) 
				{
					// Debug builds show the raw Response. Otherwise a generic connection message
					// is shown.
					DialogManager.Instance.ShowAlert (LocalizationManager.Instance ["Dialog.Alert.Error.Title"], Response);
				} 
				else 
				{
					DialogManager.Instance.ShowAlert (DEBUG_ALERT_TITLE, DEBUG_ALERT_MESSAGE);
				}
			} catch (Exception e) {
				if (e != null && APIHandler.Instance.LogApiCalls)
				{
					if (e.Message != null)
						Debug.LogError (e.Message);
					if (e.StackTrace != null)
						Debug.LogError (e.StackTrace);
					if (e.InnerException != null)
						Debug.LogError (e.InnerException);
				}
			}

			OnRequestCompletion = null;
			OnRequestError 		= null;
		}
		
		private const string DEBUG_ALERT_TITLE = "Connection Error";
		private const string DEBUG_ALERT_MESSAGE = "Please make sure you have an active Internet connection and try again later.";
		
		/// <summary>
		/// These notifiers fire their handler once and then clear it, so a reused request does not
		/// notify old subscribers again.
		/// </summary>
		public void BeginRequest ()
		{
			if (OnRequestBegin != null)
			{
				OnRequestBegin (this);
			}
			
			OnRequestBegin = null;
		}
		
		public void EndRequest ()
		{
			if (OnRequestEnd != null)
			{
				OnRequestEnd (this);
			}
			
			OnRequestEnd = null;
		}
		
		/// <summary>
		/// Falls back to a localized no-internet alert when no handler is attached.
		/// </summary>
		public void FailedRequest ()
		{
			if (OnRequestFailed != null)
			{
				OnRequestFailed (this);
			}
			else
			{
				DialogManager.Instance.ShowAlert (LocalizationManager.Instance ["Dialog.Alert.NoInternet.Title"], LocalizationManager.Instance ["Dialog.Alert.NoInternet.Message"]);
			}
			
			OnRequestFailed = null;
		}
		
		
		public void BypassedRequest ()
		{
			if (OnRequestBypassed != null)
			{
				OnRequestBypassed (this);
			}
			
			OnRequestBypassed = null;
		}


		/// <summary>
		/// Always logs the code and message. Without a handler it also shows them in an alert.
		/// </summary>
		public void InvalidRequest ()
		{
			Debug.LogError (string.Format ("API: {0} is invalid. Code: {1} Message {2}", API, InvalidCode, InvalidMessage));

			if (OnRequestInvalid != null)
			{
				OnRequestInvalid (this);
			}
			else
			{
				DialogManager.Instance.ShowAlert (LocalizationManager.Instance ["Dialog.Alert.InvalidData.Title"], string.Format ("Code: {0}\n{1}", InvalidCode, InvalidMessage));
			}
			
			OnRequestInvalid = null;
		}

		/// <summary>
		/// Computes HMAC-SHA1 over the UTF-8 bytes of url, keyed with the UTF-8 bytes of keyString.
		/// The 20-byte hash always comes out as a 28-character Base64 string.
		/// </summary>
		public static string Sign (string url, string keyString)
		{
			UTF8Encoding encoding = new UTF8Encoding ();
			
			string key = keyString;
			byte[] keyByte = encoding.GetBytes (key);
			byte[] messageBytes = encoding.GetBytes (url);
			
			HMACSHA1 hmacsha1 = new HMACSHA1 (keyByte);
			
			byte[] hashmessage = hmacsha1.ComputeHash (messageBytes);
			
			string signature = Convert.ToBase64String (hashmessage);
			
			return signature;
		}

		public static bool IsValidJson (string json)
		{
			// Only checks the first and last characters. For example, "{}" is true, while a JSON
			// array such as "[1]" or text with leading whitespace is false.
			return json.StartsWith ("{") && json.EndsWith ("}");
		}

		public static bool IsHTML (string html)
		{
			// For example, "<html>" is true, while "<xml>" and plain text are false.
			return html.StartsWith ("<") && !html.StartsWith ("<xml");
		}
	}
}
