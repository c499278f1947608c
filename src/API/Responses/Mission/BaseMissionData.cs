/*
 * Abstract base giving every mission data type a type and points.
 */
namespace Valtelor.Services.Responses.Mission {
    public abstract class BaseMissionData : ValtelorSimpleResponse {
        public string type;
		public long points;
	}

}
