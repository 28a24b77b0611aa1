/*
 * Holds a song's notes in time order and derives play data from them: hits needed for a full play,
 * which notes belong to a boss stretch and their worth, and when the asteroid (dangerous)
 * section's first and last notes fall. Initialize creates the dangerous-section list that
 * addDangerousSection fills. loadNotes sorts the notes, builds boss sections from RhythmEngine's
 * scroll speed changes and reads the asteroid window from RhythmEngine.Instance.SongNotes. The
 * Check methods compare RhythmEngine's current song time in milliseconds against these stored
 * times.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RhythmDestruction_Windows.Source.Rhythm
{
    /// <summary>
    /// One time point in milliseconds into the song; section bounds are kept as consecutive pairs
    /// of these, start then end.
    /// </summary>
    public class DangerousSection
    {
        public int msIntoSong;

        public DangerousSection()
        {
        }
    }

    public class SongNotes
    {
        /// <summary>
        /// All the notes in the song, stored in an array.
        /// </summary>
        List<Note> m_AllNotes;
        public List<DangerousSection> dangerousSections;
        /// <summary>
        /// Rebuilt by each loadNotes call, one start/end pair per qualifying scroll change; only
        /// the first pair flags boss notes.
        /// </summary>
        public List<DangerousSection> bossSections;

        /// <summary>
        /// Index of the next dangerous section not yet passed; it only moves forward until shutDown
        /// resets it.
        /// </summary>
        int curDangerousSection = 0;

        float m_fBPM;
        string m_sSongTitle;
        string m_sBGFileName;
        string m_sFileName;
        float m_fOffset;
        float m_sSampleStart;
        float m_sSampleLength;
        int numAsteroidSectionNotes;
        int numNotes;

        int firstHyperSpeedMs = 0;
        int lastHyperSpeedMs = 0;

        public int totalBossNotes = 0;
        public float bossNotesWorth = 0;
        public int lastBossNoteMS = -1;
        public int bossLengthMS = 0;

        /// <summary>
        /// SongNotes constructor.
        /// </summary>
        public SongNotes()
        {
            // Only the strings are set here; the note and section lists stay null until Initialize
            // and loadNotes run.
            m_sSongTitle = "";
            m_sSongTitle = "";
            m_sBGFileName = "";
            m_sFileName = "";
            curDangerousSection = 0;
        }

        /// <summary>
        /// Both lists must already exist, so Initialize and loadNotes have to have run first.
        /// </summary>
        public void shutDown()
        {
            curDangerousSection = 0;
            dangerousSections.Clear();
            m_AllNotes.Clear();
        }

        public bool CheckForDangerousSection()
        {
            if (curDangerousSection >= dangerousSections.Count)
            { 
                return false;
            }

            // With sections at 10000 and 20000 ms, a call at 15000 returns true and advances the
            // cursor, a call at 15100 returns false, and the next call after 20000 returns true;
            // so each section reports true on one call only.
            bool trueOrFalse = RhythmEngine.Instance.getMSecIn() > dangerousSections[curDangerousSection].msIntoSong;

            if (trueOrFalse)
            {
                curDangerousSection++;
            }

            return trueOrFalse;
        }

        public bool CheckForDangerousSectionWarning()
        {
            if (dangerousSections.Count == 0 || firstHyperSpeedMs == -1)
            { 
                return false;
            }

            // True strictly between 3500 and 500 ms before the first asteroid note; for a note at
            // 60000 that is 56500 to 59500.
            return (RhythmEngine.Instance.getMSecIn() > firstHyperSpeedMs - 3500 && RhythmEngine.Instance.getMSecIn() < firstHyperSpeedMs - 500);
        }

        public bool CheckForDangerousSectionResults()
        {
            if (dangerousSections.Count == 0 || lastHyperSpeedMs == -1)
            {
                return false;
            }

            // True strictly between 500 and 5000 ms after the last asteroid note, e.g. 80500 to
            // 85000 for a note at 80000.
            return (RhythmEngine.Instance.getMSecIn() > lastHyperSpeedMs + 500 && RhythmEngine.Instance.getMSecIn() < lastHyperSpeedMs + 5000);
        }

        public void Initialize()
        {
            // Must run before addDangerousSection; it replaces any earlier list.
            dangerousSections = new List<DangerousSection>();
        }

        public void addDangerousSection(int ms)
        {
            DangerousSection section = new DangerousSection();
            section.msIntoSong = ms;
            //add it to list
            dangerousSections.Add(section);
        }

        /// <summary>
        /// Sets note list to fields variable.
        /// </summary>
        /// <param name="notes">List of Note.</param>
        public void loadNotes(List<Note> notes)
        {
            // Sorts the caller's list in place and keeps that same list, so later changes through
            // either reference are seen by both.
            notes.Sort(SortNotes);

            m_AllNotes = notes;

            bossSections = new List<DangerousSection>();

            // A speed-0 change after 5000 ms opens a boss stretch that ends at the next change, or
            // at 99999999 if none follows; changes at 60000 (speed 0) and 90000 give the pair
            // 60000, 90000.
            for (int i = 0; i < RhythmEngine.Instance.scrollSpeedChanges.Count; i++)
            {
                if (RhythmEngine.Instance.scrollSpeedChanges[i].speed == 0 && RhythmEngine.Instance.scrollSpeedChanges[i].msIn > 5000)
                {
                    //This is good enough for us to tell it's a boss track.
                    DangerousSection bossSection = new DangerousSection();
                    bossSection.msIntoSong = RhythmEngine.Instance.scrollSpeedChanges[i].msIn;
                    bossSections.Add(bossSection);

                    //and track when it ends
                    bossSection = new DangerousSection();
                    if (i + 1 < RhythmEngine.Instance.scrollSpeedChanges.Count)
                        bossSection.msIntoSong = RhythmEngine.Instance.scrollSpeedChanges[i + 1].msIn;
                    else
                        bossSection.msIntoSong = 99999999;
                    bossSections.Add(bossSection);
                }
            }

            numNotes = 0;
            totalBossNotes = 0;
            lastBossNoteMS = 99999999;
            for (int i = 0; i < m_AllNotes.Count; i++)
            {
                //Count notes in the note connector system.  If a note has a slider
                //then it counts as 2 notes because they MUST hit it again to end.
                numNotes++;
                if (m_AllNotes[i].SecondButtonId != -1)
                {
                    numNotes++;
                }
                
                if (bossSections.Count > 0)
                {
                    // Strict bounds exclude notes exactly at the pair's start or end; since notes
                    // are sorted, the last match leaves the latest boss note time in
                    // lastBossNoteMS.
                    if (m_AllNotes[i].MSIntoSong > bossSections[0].msIntoSong && m_AllNotes[i].MSIntoSong < bossSections[1].msIntoSong)
                    {
                        lastBossNoteMS = (int)m_AllNotes[i].MSIntoSong;
                        m_AllNotes[i].isAPartOfBoss = true;
                        totalBossNotes++;
                    }
                }
            }

            if (totalBossNotes > 0)
            {
                // Hitting three quarters of the boss notes adds up to 1; with 40 boss notes each
                // is worth 1/30, about 0.033.
                bossNotesWorth = 1 / (totalBossNotes * 0.75f);
                // Boss start 60000 and last boss note 88000 give 28000.
                bossLengthMS = lastBossNoteMS - bossSections[0].msIntoSong;
            }
            else
            {
                //If there's no boss notes, then we never what the sections to expire!
                bossLengthMS = 99999999;
            }
            //For asteroid field.
            lastHyperSpeedMs = -1;
            numAsteroidSectionNotes = 0;
            // Entries 0 and 1 bound the window, so two are needed whenever any exist.
            if (RhythmEngine.Instance.SongNotes.dangerousSections.Count > 0)
            {
                for (int i = 0; i < m_AllNotes.Count; i++)
                {
                    if (m_AllNotes[i].MSIntoSong > RhythmEngine.Instance.SongNotes.dangerousSections[0].msIntoSong &&
                        m_AllNotes[i].MSIntoSong < RhythmEngine.Instance.SongNotes.dangerousSections[1].msIntoSong)
                    {
                        // The first note strictly inside the window sets firstHyperSpeedMs; every
                        // inside note is counted.
                        if (numAsteroidSectionNotes == 0)
                        {
                            firstHyperSpeedMs = (int)m_AllNotes[i].MSIntoSong;
                        }
                        numAsteroidSectionNotes++;
                    }
                    else if (lastHyperSpeedMs == -1 && m_AllNotes[i].MSIntoSong > RhythmEngine.Instance.SongNotes.dangerousSections[1].msIntoSong)
                    {
                        // The first note past the window's end marks the note before it as the
                        // last asteroid note; if that is the song's first note the loop stops and
                        // lastHyperSpeedMs stays -1.
                        if (i == 0)
                            break;
                        lastHyperSpeedMs = (int)m_AllNotes[i-1].MSIntoSong;
                    }
                }
            }
        }
        //--------------end set notes----------
        private int SortNotes(Note note1, Note note2)
        {
            // Orders notes by ascending MSIntoSong; equal times compare as 0.
            if (note1.MSIntoSong < note2.MSIntoSong)
                return -1;
            else if (note1.MSIntoSong > note2.MSIntoSong)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Inserts a note, used for the Player (to help them create the dang song faster!)
        /// </summary>
        /// <param name="note"></param>
        public void addNote(Note note)
        {
            // Appends without sorting or recomputing the counts and boss data that loadNotes
            // derived.
            m_AllNotes.Add(note);
        }

        public void insertNote(Note note, int index)
        {
            // List.Insert throws if index is below 0 or above the current count.
            m_AllNotes.Insert(index, note);
        }

        public int GetNotesCount()
        {
            // Returns 0 before loadNotes has supplied a list.
            if (m_AllNotes != null)
            {
                return m_AllNotes.Count;
            }
            else
                return 0;
        }

        public int getNumAsteroidSectionNotes()
        {
            return numAsteroidSectionNotes;
        }

        public int getNumNotes()
        {
            return numNotes;
        }

        /// <summary>
        /// Returns a specific note.
        /// </summary>
        /// <param name="nNum">Array index number.</param>
        /// <returns>Note</returns>
        public Note getNotes(int nNum)
        {
            // Out-of-range indexes give null instead of throwing, but the list must exist.
            if (nNum < 0 || nNum >= m_AllNotes.Count)
                return null;

            return m_AllNotes[nNum];
        }

        /// <summary>
        /// Offset and getOffset read the same field.
        /// </summary>
        public float Offset
        {
            get { return m_fOffset; }
            set { m_fOffset = value; }
        }

        public string FileName
        {
            get { return m_sFileName; }
            set { m_sFileName = value; }
        }

        public float getOffset()
        {
            return m_fOffset;
        }

        public float getSampleStart()
        {
            return m_sSampleStart;
        }

        public float getSampleLength()
        {
            return m_sSampleLength;
        }

        public string getSongTitle()
        {
            return m_sSongTitle;
        }

        public string getFileName()
        {
            return m_sFileName;
        }

        public string getBGFileName()
        {
            return m_sBGFileName;
        }
    }
}
