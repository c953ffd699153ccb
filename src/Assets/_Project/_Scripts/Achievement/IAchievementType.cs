/*
 * Describes an achievement that consumes lists of messages through UpdateAchievement and exposes
 * its event data, its completion state and whether its update has finished.
 */
using System.Collections.Generic;

public interface IAchievementType
{
	string Id { get; set; }
	string AchievementType { get; set; }
	string AchievementName { get; set; }
	string Description { get; set; }
	List<AchievementEventData> AchievementEventList { get; }
	bool IsAchievementComplete { get; }
	bool IsFinishUpdateToGoogleService { get; }
	void UpdateAchievement(List<AchievementMessage> messageList);
}
