/*
 * Holds one creative's data as public fields, including its image asset and owning account. It
 * adds no getters or logic beyond what ValtelorSimpleResponse provides.
 */
using System.Xml.Serialization;

using Valtelor.Services.Responses.Common;

namespace Valtelor.Services.Responses {
    public class CreativeResponse : ValtelorSimpleResponse {
        public long creativeId;

        public bool active;
        public string name;
        public string description;

        public AssetShortResponse image;
        public string action;
        public string suffix;
        public string type;
        public string appVersion;

        public AccountShortResponse owner;

    }

}
