/*
 * Holds a theme definition: build version, name, description, music choice, name/value lists of
 * colors, images, sounds and strings, and three arrays of shooting offsets. Each list can be read
 * as the list itself or as a Dictionary<string, string> obtained through returnEmptyDictIfNull.
 * The string fields go through returnEmptyStringIfNull.
 */
using System.Collections.Generic;

using Valtelor.Services.Responses.Common;


namespace Valtelor.Services.Responses.Games {
    public class ThemeGeneratorResponse : ValtelorSimpleResponse {
        public string buildVersion;

        /// <summary>
        /// The four lists start empty, so they are null only if a deserializer or caller assigns
        /// null.
        /// </summary>
        public List<NameStringValueResponse> colorValues = new List<NameStringValueResponse>();
        public string description;
        public List<NameStringValueResponse> images = new List<NameStringValueResponse>();

        public string musicSelection;
        public List<NameStringValueResponse> sounds = new List<NameStringValueResponse>();
        public List<NameStringValueResponse> strings = new List<NameStringValueResponse>();
        public string themeName;

        /// <summary>
        /// The offset arrays have no initializer and no getters, so they stay null unless a value
        /// is supplied.
        /// </summary>
        public NameStringValueResponse[] pShootingOffset;
        public NameStringValueResponse[] e1ShootingOffset;
        public NameStringValueResponse[] e2ShootingOffset;

        // safe getters
        public string getBuildVersion() { return returnEmptyStringIfNull( buildVersion ); }

        public List<NameStringValueResponse> getColorValues() { return returnEmptyListIfNull( colorValues ); }

        public Dictionary<string, string> getColorValuesDict() { return returnEmptyDictIfNull( colorValues ); }

        public string getDescription() { return returnEmptyStringIfNull( description ); }

        public List<NameStringValueResponse> getImages() { return returnEmptyListIfNull( images ); }

        public Dictionary<string, string> getImagesDict() { return returnEmptyDictIfNull( images ); }

        public string getMusicSelection() { return returnEmptyStringIfNull( musicSelection ); }

        public List<NameStringValueResponse> getSounds() { return returnEmptyListIfNull( sounds ); }

        public Dictionary<string, string> getSoundsDict() { return returnEmptyDictIfNull( sounds ); }

        public List<NameStringValueResponse> getStrings() { return returnEmptyListIfNull( strings ); }

        public Dictionary<string, string> getStringsDict() { return returnEmptyDictIfNull( strings ); }

        public string getThemeName() { return returnEmptyStringIfNull( themeName ); }
    }
}
