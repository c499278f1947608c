/*
 * A list response whose items are AchievementProgressResponse entries; it adds no members of its
 * own.
 */
namespace Valtelor.Services.Responses.Common
{
	public class AchievementListResponse : ValtelorListResponse<AchievementProgressResponse>
	{

	}
}
