/*
 * Challenge goal and receive options. Each NUM_ entry equals the count of members before it.
 */
namespace RhythmDestruction_Windows.Source.Menu
{
	public enum ChallengeGoalType
	{
		POINTS,
		PERCENT,
		NUM_CHALLENGE_TYPES
	}

	public enum ChallengeReceiveType
	{
		ANYONE,
		NOBODY,
		FRIENDS_ONLY,
		NUM_RECEIVE_TYPES
	}
}
