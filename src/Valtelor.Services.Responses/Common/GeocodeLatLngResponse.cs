/*
 * A bare latitude and longitude pair with no base class or methods.
 */
namespace Valtelor.Services.Responses.Common
{
	public class GeocodeLatLngResponse {
		public double lat;
		public double lng;
	}
}
