/*
 * One tutorial step with its name, description, image, alignment, object type and order index.
 */
using System.Xml.Serialization;
using P31.Utilities;
using Valtelor.Services.Responses.Common;


namespace Valtelor.Services.Responses.Games {
    public class TutorialResponse : ValtelorResponse {
        public string alignment;
        public string description;
        public long id;
        public AssetShortResponse image;
        public string name;
        public string objectType;
        /// <summary>
        /// orderIndex is kept as given; nothing in this class sorts by it.
        /// </summary>
        public long orderIndex;

        // safe getters
        public string getDescription() { return returnEmptyStringIfNull( description ); }

        public string getName() { return returnEmptyStringIfNull( name ); }
    }
}
