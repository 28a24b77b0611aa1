namespace RhythmDestruction_Windows.Source.Rhythm
{
    public static class NoteManager
    {
        /// <summary>
        /// Enemy ids as carried by Note.BaddyID. The ids BaddyManager loads run from BADGUY1_ID
        /// (0) to EXPLODYBITS_ID (8); MissileMan comes after them and no enemy of that id is
        /// loaded.
        /// </summary>
        public enum Baddies
        {
            MissileMan = 9
        }
    }
}
