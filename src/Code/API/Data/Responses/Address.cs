/*
 * Holds a postal address that can be written to and read back from an XML file with XmlSerializer,
 * using element names equal to the field names. Its get methods return an empty string instead of
 * null through a private helper. The class needs its own helper because it derives from no
 * response base.
 */
using System;
using System.IO;
using System.Xml.Serialization;



[Serializable]
public class Address {

    [XmlElement("state", Type = typeof(string))]
    public string state;

    [XmlElement("country", Type = typeof(string))]
    public string country;

    [XmlElement("display", Type = typeof(string))]
    public string display;

    [XmlElement("city", Type = typeof(string))]
    public string city;

    [XmlElement("postalCode", Type = typeof(string))]
    public string postalCode;

    [XmlElement("streetAddress", Type = typeof(string))]
    public string streetAddress;

    [XmlElement("stateCode", Type = typeof(string))]
    public string stateCode;

    [XmlElement("streetAddress2", Type = typeof(string))]
    public string streetAddress2;

    [XmlElement("countryCode", Type = typeof(string))]
    public string countryCode;

    // safe getters

    public string getState() { return this.returnEmptyStringIfNull( state ); }
    public string getCountry() { return this.returnEmptyStringIfNull( country ); }
    public string getDisplay() { return this.returnEmptyStringIfNull( display ); }
    public string getCity() { return this.returnEmptyStringIfNull( city ); }
    public string getPostalCode() { return this.returnEmptyStringIfNull( postalCode ); }
    public string getStreetAddress() { return this.returnEmptyStringIfNull( streetAddress ); }
    public string getStateCode() { return this.returnEmptyStringIfNull( stateCode ); }
    public string getStreetAddress2() { return this.returnEmptyStringIfNull( streetAddress2 ); }
    public string getCountryCode() { return this.returnEmptyStringIfNull( countryCode ); }

    #region Custom

    /// <summary>
    /// FileMode.Create makes a new file or overwrites an existing one. The using block closes the
    /// stream even if serialization throws.
    /// </summary>
    public void Save( String path ) {
        XmlSerializer s = new XmlSerializer( typeof( Address ) );
        using ( FileStream fstream = new FileStream( path, FileMode.Create ) ) {
            s.Serialize( fstream, this );
        }
    }

    /// <summary>
    /// FileMode.Open throws if the file is missing, and malformed XML makes Deserialize throw. No
    /// error is caught here.
    /// </summary>
    public static Address Load( String path ) {
        XmlSerializer s = new XmlSerializer( typeof( Address ) );
        using ( FileStream fstream = new FileStream( path, FileMode.Open ) ) {
            return s.Deserialize( fstream ) as Address;
        }
    }
    #endregion

    /// <summary>
    /// Returns the argument unchanged unless it is null, in which case it returns string.Empty. For
    /// example, null becomes "", and any non-null text stays as it is.
    /// </summary>
    private string returnEmptyStringIfNull( string toCheck ) {
        if ( toCheck == null )
            return string.Empty;
        else
            return toCheck;
    }

}
