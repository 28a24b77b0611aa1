/*
 * Runs a timed credits sequence that shows one category heading and its names at a time. The
 * constructor fills a list of category titles and a flat list of entries, where each entry's
 * sectionNum is the index of its title in categories. Show resets the sequence, and the caller
 * then calls Update once per frame. Update moves currentAlpha up and down and steps currentSection
 * forward each time a fade-out ends. Between updates, GetCurrentCategory and GetCurrentNames read
 * currentSection to give the heading and the lines to draw.
 */
using System;
using System.Collections.Generic;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Helper;

namespace RhythmDestruction_Windows.Source.Menu
{
    public class Credits
    {
        /// <summary>
        /// One credit line tagged with its section; sectionNum must equal the index in categories
        /// of the heading it appears under.
        /// </summary>
        public class section
        {
            public string name;
            public int sectionNum;
        }
        /// <summary>
        /// Flat list of every line in every section; GetCurrentNames filters it by section, so
        /// insertion order is the order lines appear within a section.
        /// </summary>
        public List<section> creditList = new List<section>();
        /// <summary>
        /// Headings indexed by section number; repeated titles are separate entries, so each repeat
        /// is its own page and is found by position, not by text.
        /// </summary>
        public List<string> categories = new List<string>();

        /// <summary>
        /// Fade level for the current page: it rises from 0 past 10, jumps to 5 and falls below 0,
        /// at which point the page advances.
        /// </summary>
        public float currentAlpha=0.0f;
        /// <summary>
        /// Direction of the fade, +1 while rising and -1 while falling; Update multiplies it into
        /// each alpha step and flips its sign at each turn.
        /// </summary>
        public float oscillator=1;
        /// <summary>
        /// Index into categories of the page being shown; equal to categories.Count once the
        /// sequence has finished.
        /// </summary>
        public int currentSection=0;

        public bool isShowing=false;

        /// <summary>
        /// Each categories.Add is followed by entries whose sectionNum is the index that title just
        /// received (0 for the first, 1 for the second and so on). Adding or removing a heading in
        /// the middle means renumbering every later entry.
        /// </summary>
        public Credits()
        {
            categories.Add("LANTERN FOX TEAM");

            section sec = new section();
            sec.name = "Programmer - Tobias \"Zed\" Halvorsen";
            sec.sectionNum = 0;
            creditList.Add(sec);

            sec = new section();
            sec.name = "2D/3D Art - Lars \"Kestrel\" Brandt";
            sec.sectionNum = 0;
            creditList.Add(sec);

            categories.Add("SPECIAL THANKS");

            sec = new section();
            sec.name = "Music by Evan Poole & Marcus Tillery";
            sec.sectionNum = 1;
            creditList.Add(sec);

            sec = new section();
            sec.name = "http://www.music-studio.example";
            sec.sectionNum = 1;
            creditList.Add(sec);

            // An entry with an empty name adds a blank line between the two groups of lines in
            // section 1.
            sec = new section();
            sec.name = "";
            sec.sectionNum = 1;

            creditList.Add(sec);

            sec = new section();
            sec.name = "Owen creator of DPSF";
            sec.sectionNum = 1;
            creditList.Add(sec);

            sec = new section();
            sec.name = "http://www.xnaparticles.com";
            sec.sectionNum = 1;
            creditList.Add(sec);

            categories.Add("KICK STARTER BACKERS");

            sec = new section();
            sec.name = "Peter Halvorsen";
            sec.sectionNum = 2;
            creditList.Add(sec);
            
            sec = new section();
            sec.name = "Colm Farrelly";
            sec.sectionNum = 2;
            creditList.Add(sec);

            sec = new section();
            sec.name = "Jasper Whitlock";
            sec.sectionNum = 2;
            creditList.Add(sec);

            sec = new section();
            sec.name = "Reid Sandoval";
            sec.sectionNum = 2;
            creditList.Add(sec);

            sec = new section();
            sec.name = "Dorian Kessler";
            sec.sectionNum = 2;
            creditList.Add(sec);

            sec = new section();
            sec.name = "Mattias \"Vireo\" Lund Ekholm";
            sec.sectionNum = 2;
            creditList.Add(sec);

            sec = new section();
            sec.name = "Dieter Brandt";
            sec.sectionNum = 2;
            creditList.Add(sec);

            // Same heading as section 2, but a new index (3); the backers are split into pages of
            // seven names, each under its own copy of this title.
            categories.Add("KICK STARTER BACKERS");

            AddBacker("Rory Vantassel",3);
            AddBacker("Ben K. Ashford",3);
            AddBacker("Samuel \"Lynx\" Doyle", 3);
            AddBacker("quietOwl", 3);
            AddBacker("Marco Estrada", 3);
            AddBacker("Henrik Vogel", 3);
            AddBacker("Zephyrine", 3);

            categories.Add("KICK STARTER BACKERS");

            AddBacker("Anke Brandt", 4);
            AddBacker("Talia Voronin", 4);
            AddBacker("Gavin \"Mokuren\" Price",4);
            AddBacker("Lucas Fenner ( Iron Hare )",4);
            AddBacker("Owen Kratz",4);
            AddBacker("Felix \"Atomic Ted\" Hartwig",4);
            AddBacker("Dennis Hollister",4);

            categories.Add("KICK STARTER BACKERS");

            AddBacker("Victor Lamb",5);
            AddBacker("Simon Keating",5);
            AddBacker("Ralph J Ostrander",5);
            AddBacker("Corbin Alvarez-Nye",5);
            AddBacker("WiLd SpiRaL",5);
            AddBacker("Oscar P",5);
            AddBacker("Grant Holloway",5);

            categories.Add("KICK STARTER BACKERS");

            AddBacker("trellisbyte",6);
            AddBacker("Ronnie \"DJWarden\" Fallon",6);
            AddBacker("Bonequake & Alreadyused", 6);
            AddBacker("Qtrvlm", 6);
            AddBacker("Elliot Brayden", 6);
            AddBacker("Nathaniel Corso", 6);
            AddBacker("Vexa", 6);

            categories.Add("KICK STARTER BACKERS");


            AddBacker("Howard Lim",7);
            AddBacker("Trent Bramble",7);
            AddBacker("Warren Ashby", 7);
            AddBacker("Jared Donovan", 7);
            AddBacker("Ramiro Villalobos", 7);
            AddBacker("MindDruid", 7);
            AddBacker("Leo Castellano", 7);

            categories.Add("KICK STARTER BACKERS");

            AddBacker("Grady Holm",8);
            AddBacker("Norman \"Ironclaw\" Ketchum",8);
            AddBacker("Stefan \"Tavi\" Lindqvist",8);
            AddBacker("Cora \"Mossbeard\" Tinsley",8);
            AddBacker("Vivian Marsh",8);
            AddBacker("Ruth Ellery",8);
            AddBacker("Blastoon",8);

            categories.Add("KICK STARTER BACKERS");

            AddBacker("HOLGER",9);
            AddBacker("Cedric \"Pumbo\" Mesa",9);
            AddBacker("Wade Carrick",9);
            AddBacker("Lyle Bunting",9);
            AddBacker("Rupert Van Deren",9);
            AddBacker("Fabian Ostrova", 9);
            AddBacker("Neil Garrity", 9);

            categories.Add("KICK STARTER BACKERS");

            AddBacker("zeroloop.example", 10);
            AddBacker("Damon Kettering", 10);
            AddBacker("Raul \"mightyBADGER\" Ortega", 10);
            AddBacker("Hugo Belmonte",10);
            AddBacker("Kaito Renzawa", 10);
            AddBacker("Barrett Oakley", 10);
            AddBacker("GreyFoxling", 10);

            categories.Add("KICK STARTER BACKERS");

            AddBacker("Tobin Aleksy", 11);
            AddBacker("Yannis Petrakis", 11);
            AddBacker("Gil Shores", 11);
            AddBacker("Noel Prentice", 11);
            AddBacker("Harold F. Dunmore", 11);
            AddBacker("Sven Hallett", 11);
            AddBacker("Rhys D. Penhallow", 11);

            categories.Add("KICK STARTER BACKERS");

            AddBacker("Amos Rubin", 12);
            AddBacker("Lorcan DuMarsh", 12);
            AddBacker("Cyrus Feldtmann", 12);
            AddBacker("Julien Marchetti", 12);
            AddBacker("Otto Brink", 12);
            AddBacker("Quentin Hale", 12);
            AddBacker("Preston Vantaya", 12);

            categories.Add("KICK STARTER BACKERS");

            AddBacker("Hector Ibarra", 13);
            AddBacker("CJ Hamada", 13);
            AddBacker("Lowell Barker", 13);
            AddBacker("Kazimierz Dabrowa", 13);
            AddBacker("Zuvo", 13);
            AddBacker("Taiga", 13);
            AddBacker("Clint Moorland", 13);


            categories.Add("KICK STARTER BACKERS");

            AddBacker("Anders Halloway", 14);
            AddBacker("Morgan Tsai", 14);
            AddBacker("Elmer Crane", 14);
            AddBacker("R. T. III", 14);
            AddBacker("Vorak", 14);
            AddBacker("Gordon Pike", 14);
            AddBacker("QBX", 14);

            categories.Add("KICK STARTER BACKERS");

            AddBacker("Ross Ellington", 15);
            AddBacker("Darian Kell", 15);
            AddBacker("Ramon Quintero", 15);
            AddBacker("Clifford Baines", 15);
            AddBacker("Esteban \"esto\" Rivas", 15);
            AddBacker("Jam Knight", 15);
            AddBacker("Grumblegoose", 15);

            categories.Add("KICK STARTER BACKERS");

            AddBacker("Boris Fenwick", 16);
            AddBacker("Tinyrivaleel", 16);
            AddBacker("Diego Andres Salas Vidal", 16);
            AddBacker("Ray K. Montebello", 16);
            AddBacker("Walter Brisco", 16);
            AddBacker("Declan Foyle", 16);
            AddBacker("Ivo Prochazka", 16);

            categories.Add("KICK STARTER BACKERS");

            AddBacker("Shaylee Brennard ", 17);
            AddBacker("Arjun Pereira ", 17);
            AddBacker("Connor T. ", 17);
            AddBacker("Minh V Tran ",17);
            AddBacker("Lou Harper ", 17);
            AddBacker("Farid Qureshi", 17);
            AddBacker("Janis Ozols ", 17);

            categories.Add("KICK STARTER BACKERS");

            AddBacker("Curtis Barton", 18);
            AddBacker("quietkarl.example", 18);
            AddBacker("Tei.R.", 18);
            AddBacker("Wesley Huang", 18);
            AddBacker("VEGA of MIDNIGHT ARCADE RADIO",18);
            AddBacker("Bryn", 18);
            AddBacker("HoshiEmberfall", 18);

            categories.Add("KICK STARTER BACKERS");

            AddBacker("Carl Streeter", 19);
            AddBacker("Jonah Feldman", 19);
            AddBacker("Pablo \"NoMore\" Serra", 19);
            AddBacker("MissPlumtree",19);
            AddBacker("Emre Kaplan", 19);
            AddBacker("zenfoe", 19);
            AddBacker("mintTart", 19);

            categories.Add("KICK STARTER BACKERS");

            AddBacker("Riley Sutton", 20);
            AddBacker("Raymond Ibarra", 20);
            AddBacker("Draven Moss", 20);
            AddBacker("Jens Haldor", 20);
            AddBacker("tinkering_q7", 20);
            AddBacker("Harvey L Stroud",20);
            AddBacker("Quorael", 20);

            categories.Add("KICK STARTER BACKERS");

            AddBacker("Kirameki", 21);
            AddBacker("Puffyweasels", 21);
            AddBacker("Brent Colfax", 21);
            AddBacker("Gideon Ashcombe", 21);
            AddBacker("Luke Pembrook", 21);
            AddBacker("Zane Rollin Madsen", 21);
            AddBacker("Pete Mallory ", 21);

            categories.Add("KICK STARTER BACKERS");

            AddBacker("Angus Tremblay", 22);
            AddBacker("Nolan (Gr1nd3rmeister) Casey", 22);

            // Section 23 is the last index, so Update gives this page the slowest fade rate.
            categories.Add("EXTRA SPECIAL THANKS FROM ZED");

            AddBacker("Special thanks to our friends and family who have supported us during the development of Rhythm Destruction. Since production began I've had my first two kids and I can't wait for them to be old enough to play my games. To Mira Lenne Halvorsen and Oskar Tobin Halvorsen. Also an extra special thanks to my wife Renata who is probably sick of my talking about Rhythm Destruction by now.       Love you guys!",23);
            // The empty entries add blank lines to this page after the message.
            AddBacker("",23);
            AddBacker("", 23);
            AddBacker("", 23);
        }

        /// <summary>
        /// Same as the inline pattern above: one entry built from the given text and section index.
        /// The text is stored exactly as passed, including any trailing spaces.
        /// </summary>
        void AddBacker(string name, int section)
        {
            Credits.section sec = new section();
            sec.name = name;
            sec.sectionNum = section;
            creditList.Add(sec);
        }
        /// <summary>
        /// Restarts from the first page, fully faded out and rising; call it before Update for
        /// every new showing.
        /// </summary>
        public void Show()
        {
            isShowing = true;
            currentAlpha = 0.0f;
            oscillator = 1;
            currentSection = 0;
        }

        /// <summary>
        /// Clears only the flag; the page and fade level stay as they are until the next Show.
        /// </summary>
        public void Hide()
        {
            isShowing = false;
        }

        /// <summary>
        /// Linear scan over all entries, keeping those tagged with currentSection in list order.
        /// The result is empty once currentSection is past the last heading.
        /// </summary>
        public List<string> GetCurrentNames()
        {
            List<string> namesReturn = new List<string>();
            for (int i = 0; i < creditList.Count; i++)
            {
                if (creditList[i].sectionNum == currentSection)
                    namesReturn.Add(creditList[i].name);
            }
            return namesReturn;
        }

        /// <summary>
        /// Returns an empty string instead of indexing past the end once the sequence has finished.
        /// </summary>
        public string GetCurrentCategory()
        {
            if (currentSection < categories.Count)
                return categories[currentSection];
            else
                return ("");
        }
        /// <summary>
        /// Advances the fade by one frame and returns true only on the frame the last page finishes
        /// fading out. Escape hides the credits, but the rest of the step still runs this frame.
        /// </summary>
        public bool Update()
        {
            if (Input.KeyboardEscapeJustPressed)
            {
                Hide();
            }
            // Step size per frame scaled by the engine speed offset: 0.02 on the last page, 0.094
            // on the backer pages (index 2 up to the one before last) and 0.06 on the first two.
            // For example, at offset 1 on page 2, alpha passes 10 after 107 steps, then falls from
            // 5 below 0 in 54 more.
            if (currentSection == categories.Count - 1)
                currentAlpha += oscillator * GameEngine.GetSpeedOffset() * .02f;
            else if (currentSection > 1)
                currentAlpha += oscillator * GameEngine.GetSpeedOffset() * .094f;
            else
                currentAlpha += oscillator * GameEngine.GetSpeedOffset() * .06f;
            // Only reachable when Update keeps being called after the sequence has ended. It turns
            // the fade around at 3 instead of 10.
            if (currentSection > categories.Count - 1 && currentAlpha > 3)
            {
                oscillator *= -1;
                currentAlpha = 5;
            }
            // A click skips the current page: alpha is put just above 0 and set falling, so the
            // page advances on a following frame.
            if (Game1.MOUSE_LEFT_JUST_CLICKED)
            {

                oscillator = -1;
                currentAlpha = .1f;
            }
            // The peak is reached: reverse the direction and drop to 5, so the fade-out covers
            // half the distance of the fade-in.
            if (currentAlpha > 10)
            {
                oscillator *= -1;
                currentAlpha = 5;
            }
            else if (currentAlpha <0){
                oscillator *=-1;
                currentAlpha=0;
                currentSection++;

                // Past the last heading, unlock the credits achievement and report completion to
                // the caller.
                if (currentSection > categories.Count - 1)
                {
                    AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.VIEW_CREDITS);
                    return true;
                }
            }
            return false;
        }
    }
}
