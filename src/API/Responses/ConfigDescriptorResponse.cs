/*
 * Base for configuration responses, whose subclasses must unpack parsed key-index contents.
 * SafeAddToList takes the list by ref, so a null list is created here and handed back to the
 * caller.
 */
using P31.Utilities;

namespace Valtelor.Services.Responses {
    public abstract class ConfigDescriptorResponse : ValtelorResponse {
        public string[] keysBrandable = null;

        protected abstract void ApplyKeyIndexContents( ParsedKeyIndexContents contents );

        protected void SafeAddToList( ref System.Collections.Generic.List<IndexValueResponse> list, IndexValueResponse value ) {
            if( list == null ) list = new System.Collections.Generic.List<IndexValueResponse>();
            list.Add( value );
        }
    }
}
