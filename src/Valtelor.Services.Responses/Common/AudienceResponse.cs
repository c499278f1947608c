/*
 * Defines an audience by gender, age groups, categories, applications, devices, experience level,
 * latitude, longitude and radius. None of its lists is initialized or guarded by a getter, so each
 * one can be null.
 */
using System.Collections.Generic;

namespace Valtelor.Services.Responses.Common
{
	public class AudienceResponse : ValtelorSimpleResponse {
		public long id;
		public string name;
		public long ownerId;
		public string gender;
		public List<AgeGroupResponse> ageGroups;
		public List<CategoryResponse> categories;
		public List<ApplicationShortResponse> applications;
		public List<AudienceDeviceResponse> devices;
		public string gameExperienceLevel;
		public double latitude;
		public double longitude;
		public double radius;
		public bool sendSuggestion;
		public string description;
		public List<GeocodeLatLngResponse> locations;
		public bool active;
	}
}
