namespace RhythmDestruction_Windows.Source.Menu
{
    /// <summary>
    /// Ship skin ids, as held in ProfileManager.customSkins; skin n uses the model playerShip{n}.
    /// </summary>
    public enum SKINS
    {
        SHIP_DEFAULT = 0,
        SHIP_KICKSTARTER = 1
    }
}
