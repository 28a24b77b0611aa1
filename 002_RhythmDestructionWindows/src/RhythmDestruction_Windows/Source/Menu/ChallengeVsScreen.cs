namespace RhythmDestruction_Windows.Source.Menu
{
    /// <summary>
    /// The challenge versus screen. It holds the CHALLENGE_VS_SCREEN_ID (7) slot of
    /// MenuManager's screen list, so the screens after it keep their ids.
    /// </summary>
    class ChallengeVsScreen : MenuScreen
    {
    }
}
