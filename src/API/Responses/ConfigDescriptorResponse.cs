using P31.Utilities;

namespace Valtelor.Services.Responses {
    public abstract class ConfigDescriptorResponse : ValtelorResponse {
        public string[] keysBrandable = null;

        protected abstract void ApplyKeyIndexContents( ParsedKeyIndexContents contents );
    }
}
