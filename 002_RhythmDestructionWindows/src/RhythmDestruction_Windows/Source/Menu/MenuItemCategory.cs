namespace RhythmDestruction_Windows.Source.Menu
{
    public static class MenuItemCategory
    {
        /// <summary>
        /// State of an expandable menu panel. EXPANDED is 0, the value MenuItem.ITEM_STATE.WAITING
        /// tests for (as MedalsExpanded's STATE_OPEN).
        /// </summary>
        public enum TabState
        {
            EXPANDED = 0,
            CLOSED = 1
        }
    }
}
