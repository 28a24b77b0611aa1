// Part of the stand-in for the game's web server: the accounts, scores, challenges, friends and mail it holds
// in memory (loaded from its data file at start, never saved), and the reply to every call, in the formats the
// game's parsers read (WebManager, ProfileManager, Game1.PingServer, LevelManager, ResultsScreen, the challenge
// tabs, Ticker).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    class Level { public string file; public string title; public int tier; }

    class Stats { public double points; public double score; public double msoff; public int attempts; public int passed; public int failed; public int[] goals = new int[5]; }

    class Account
    {
        public string name;
        public string password;
        public string email;
        public List<string> friends = new List<string>();
        public int cp, wins, losses, streak, receive;
        public string title = "";
        public List<int> medals = new List<int>();
        public List<int> equipped = new List<int>();
        public double playSeconds;
        public DateTime lastSeen;
        public HashSet<DateTime> days = new HashSet<DateTime>();
        public Dictionary<string, Stats> stats = new Dictionary<string, Stats>();
    }

    class Score { public string user; public string song; public double percent; public long points; public DateTime time; }

    class Friendship { public string from; public string to; public bool confirmed; }

    class Mail { public int id; public string from; public string to; public string message; public DateTime time; public bool read; }

    /// <summary>Side 0 is the challenger, side 1 the opponent; a side that has not played has percent and points -1.</summary>
    class Challenge
    {
        public int id, status, goal;
        public string[] user = new string[2];
        public string song, message, winner = "", completed = "";
        public DateTime created;
        public double[] percent = { -1, -1 }, af = new double[2], pbPercent = new double[2];
        public long[] points = { -1, -1 }, pbPoints = new long[2];
        public int[] pickups = new int[2], deaths = new int[2], overall = new int[2], cp = new int[2], viewed = new int[2];
    }

    class State
    {
        public string version;
        public string alert = "";
        public List<string> news = new List<string>();
        public List<Level> levels = new List<Level>();
        public List<Account> accounts = new List<Account>();
        public List<string> medals = new List<string>();

        List<Score> scores = new List<Score>();
        List<Friendship> friendships = new List<Friendship>();
        List<Challenge> challenges = new List<Challenge>();
        List<Mail> mail = new List<Mail>();
        Random random = new Random();

        public static State Load(string file)
        {
            State state = JsonSerializer.Deserialize<State>(File.ReadAllText(file), new JsonSerializerOptions { IncludeFields = true });
            foreach (Account a in state.accounts)
                foreach (string f in a.friends)
                    if (state.Find(f) != null && state.Relation(a.name, f) == null)
                        state.friendships.Add(new Friendship { from = a.name, to = f, confirmed = true });
            return state;
        }

        Account Find(string name) { return accounts.FirstOrDefault(a => a.name == name); }

        static string Unescape(string s) { return Uri.UnescapeDataString(s); }

        /// <summary>Drops the characters the replies use as separators.</summary>
        static string Clean(string s) { return new string(s.Where(c => ";|^~@[{".IndexOf(c) < 0).ToArray()); }

        static double Num(string s) { double d; return double.TryParse(s, out d) ? d : 0; }

        Friendship Relation(string a, string b)
        {
            return friendships.FirstOrDefault(f => (f.from == a && f.to == b) || (f.from == b && f.to == a));
        }

        List<string> Friends(string name)
        {
            return friendships.Where(f => f.confirmed && (f.from == name || f.to == name)).Select(f => f.from == name ? f.to : f.from).ToList();
        }

        bool Online(Account a) { return (DateTime.Now - a.lastSeen).TotalSeconds < 60; }

        static int ChallengeLevel(Account a) { return Math.Min(20, 1 + a.cp / 100); }

        List<Account> ChallengeRanking() { return accounts.OrderByDescending(a => a.cp).ThenBy(a => a.name).ToList(); }

        int ChallengeRank(Account a) { return ChallengeRanking().IndexOf(a) + 1; }

        Stats StatsOf(Account a, string song)
        {
            song = song.ToLower();
            if (!a.stats.ContainsKey(song))
                a.stats[song] = new Stats();
            return a.stats[song];
        }

        /// <summary>Each user's best score (most points) on a song, best first.</summary>
        List<Score> Best(string song, Func<string, bool> who)
        {
            return scores.Where(s => s.song == song && who(s.user)).GroupBy(s => s.user)
                .Select(g => g.OrderByDescending(s => s.points).First()).OrderByDescending(s => s.points).ToList();
        }

        static string Row(Score s) { return s.user + "," + Math.Round(s.percent, 2) + "," + s.points; }

        public string Handle(string page, Dictionary<string, string> form)
        {
            if (page == "register.php")
            {
                string name = Unescape(form["username"]), email = Unescape(form["email"]);
                // The product key check stays in force: no key is valid here.
                return (Find(name) != null ? "invalidUser" : "") +
                    (accounts.Any(a => string.Equals(a.email, email, StringComparison.OrdinalIgnoreCase)) ? "invalidEmail" : "") + "invalidKey";
            }
            if (page == "AllUserStats.php")
            {
                Account user = Find(form["username"]);
                return user == null ? "" : AllUserStats(user);
            }

            Account me = Find(Unescape(form["loginName"]));
            string password = form["password"];
            if (me == null || (me.password != password && me.password != Unescape(password)))
            {
                if (page == "login.php")
                    return "FAILED";
                // A refused call still gets a reply the game's unguarded parsers can read.
                switch (form.GetValueOrDefault("functionToCall"))
                {
                    case "grabHighScoresLevelSelect": return "-[-,0,0;-[;-[";
                    case "grabHighScoresResults": return "-,0,0;-,0,0,0";
                    case "grabChallengeLeaders": return ",;,;";
                }
                return "";
            }
            me.lastSeen = DateTime.Now;
            me.days.Add(DateTime.Today);
            if (page == "login.php")
                return "PASS";
            if (page == "submitScore.php")
                return SubmitScore(me, form);

            string p1 = form.GetValueOrDefault("param1", ""), p2 = form.GetValueOrDefault("param2", "");
            Challenge challenge = challenges.FirstOrDefault(c => c.id.ToString() == p1 && c.user.Contains(me.name));
            switch (form["functionToCall"])
            {
                case "sentFromGame":
                    foreach (string flag in p1.Split(',', StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] idRead = flag.Split('|');
                        Mail m = mail.FirstOrDefault(x => x.id.ToString() == idRead[0] && x.to == me.name);
                        if (m != null)
                            m.read = idRead[1] == "1";
                    }
                    return "";
                case "getChallengeRank":
                    Account ranked = Find(p1);
                    return ranked == null ? "0" : ChallengeRank(ranked).ToString();
                case "serverPing":
                    return ServerPing(me);
                case "setChallengeViewed":
                    if (challenge != null)
                        challenge.viewed[challenge.user[0] == me.name ? 0 : 1] = 1;
                    return "";
                case "addFriend":
                    return AddFriend(me, p1);
                case "getTickerNews":
                    return TickerNews(me);
                case "grabHighScoresLevelSelect":
                    return HighScoresLevelSelect(me);
                case "grabHighScoresResults":
                    return HighScoresResults(me, p1.ToLower());
                case "goalCompleted":
                    int goal = (int)Num(p2);
                    if (goal >= 0 && goal < 5)
                        StatsOf(me, p1).goals[goal] = 1;
                    return "";
                case "saveAchievement":
                    int medal = (int)Num(p1);
                    // 77 and 78 are granted by the real server only (KickStarter, tournament): never here.
                    if (medal >= 0 && medal < medals.Count && medal != 77 && medal != 78 && !me.medals.Contains(medal))
                        me.medals.Add(medal);
                    return "";
                case "equipMedal":
                    int equip = (int)Num(p1);
                    if (me.medals.Contains(equip) && !me.equipped.Contains(equip))
                    {
                        if (me.equipped.Count > 3)
                            me.equipped.RemoveAt(3);
                        me.equipped.Insert(0, equip);
                    }
                    return "";
                case "unequipMedal":
                    me.equipped.Remove((int)Num(p1));
                    return "";
                case "setTitle":
                    me.title = Clean(p1);
                    return "";
                case "setChallengeScore":
                    return ChallengeScore(me, challenge, form);
                case "grabChallengeLeaders":
                    return ChallengeLeaders(me);
                case "getChallengeOpponent":
                    return ChallengeOpponent(me, Unescape(p1), (int)Num(p2), (int)Num(form.GetValueOrDefault("param3", "-1")));
                case "issueChallenge":
                    return IssueChallenge(me, Unescape(p1), p2, Clean(Unescape(form.GetValueOrDefault("param3", ""))), (int)Num(form.GetValueOrDefault("param4", "0")));
                case "setChallengeOptions":
                    me.receive = (int)Num(p1);
                    return "";
                case "acceptChallenge":
                    if (challenge != null && challenge.user[1] == me.name && challenge.status == 0)
                        challenge.status = Unescape(p2) == "1" ? 1 : 3;
                    return "";
                case "sendMail":
                    Account to = Find(Unescape(p1));
                    if (to == null)
                        return "User does not exist";
                    mail.Add(new Mail { id = mail.Count + 1, from = me.name, to = to.name, message = Clean(Unescape(p2)), time = DateTime.Now });
                    return "";
            }
            // updateOnlineTimeStamp (the time was stamped above); listDLC and downloadDLC: no packs are owned here.
            return "";
        }

        string AllUserStats(Account me)
        {
            string reply = "";
            foreach (Level level in levels)
            {
                Stats s = StatsOf(me, level.file);
                reply += "songName=" + level.file.ToLower() + ",points=" + s.points + ",score=" + Math.Round(s.score, 2) + ",attempts=" + s.attempts +
                    ",passed=" + s.passed + ",failed=" + s.failed + ",msoff=" + Math.Round(s.msoff, 2) + ",goals=" + string.Join("|", s.goals) + ";";
            }
            List<Level> songs = levels.Where(l => l.tier > 0).ToList();
            double average = songs.Count == 0 ? 0 : songs.Average(l => StatsOf(me, l.file).score);
            reply += "percentAvg=" + Math.Round(average, 2) + "|equippedMedals=" + string.Join(",", me.equipped) + "|currentTitle=" + me.title +
                "|challengeStreak=" + me.streak + "|customSkins=|receiveChallenges=" + me.receive + "|";
            // Medals{ must come before AllMedals{, which contains it; the game skips one character after AllMedals{.
            reply += "Medals{" + string.Concat(me.medals.Select(m => m + ",")) + "}EndMedals";
            reply += "AllMedals{|" + string.Concat(medals.Select(m => m + "|")) + "}EndAllMedals";
            int run = 0;
            while (me.days.Contains(DateTime.Today.AddDays(-run)))
                run++;
            return reply + (run >= 5 ? "medal[25]" : "") + (run >= 10 ? "medal[26]" : "");
        }

        string SubmitScore(Account me, Dictionary<string, string> form)
        {
            string song = form["songName"].ToLower();
            Level level = levels.FirstOrDefault(l => l.file.ToLower() == song);
            int tier = level == null ? 0 : level.tier;
            double percent = Num(form["score"]);
            long points = (long)Num(form["points"]);
            bool passed = form["passed"] == "1";
            Stats s = StatsOf(me, song);
            List<Score> friendsBest = Best(song, u => Friends(me.name).Contains(u));
            bool beatFriend = friendsBest.Any(f => f.points < points) && s.points < points;

            s.attempts++;
            if (passed) s.passed++; else s.failed++;
            if (points > s.points) { s.points = points; s.msoff = Num(form["msoff"]); }
            s.score = Math.Max(s.score, percent);
            me.playSeconds += Num(form["playTime"]);
            scores.Add(new Score { user = me.name, song = song, percent = percent, points = points, time = DateTime.Now });

            List<string> unlocked = new List<string>();
            if (passed && form["atrocious"] == "0" && tier >= 1 && tier <= 5)
                unlocked.Add(tier == 5 ? "76" : (tier - 1).ToString());
            if (percent >= 90) unlocked.Add("4");
            if (percent >= 95) unlocked.Add("5");
            if (percent >= 100) unlocked.Add("6");
            if (percent >= 100 && tier == 5) unlocked.Add("7");
            if (points >= 300000) unlocked.Add("8");
            List<Stats> songs = levels.Where(l => l.tier > 0).Select(l => StatsOf(me, l.file)).ToList();
            if (songs.All(x => x.passed > 0)) unlocked.Add("16");
            int passes = me.stats.Values.Sum(x => x.passed);
            if (passes >= 100) unlocked.Add("17");
            if (passes >= 1000) unlocked.Add("18");
            if (songs.All(x => x.attempts >= 10)) unlocked.Add("19");
            if (s.attempts >= 100) unlocked.Add("20");
            if (beatFriend) unlocked.Add("21");
            double average = songs.All(x => x.attempts > 0) ? songs.Average(x => x.score) : 0;
            if (average >= 90) unlocked.Add("30");
            if (average >= 95) unlocked.Add("31");
            if (average >= 99) unlocked.Add("32");
            if (average >= 100) unlocked.Add("33");
            int rank = accounts.OrderByDescending(a => a.stats.Values.Sum(x => x.points)).ToList().IndexOf(me) + 1;
            if (rank <= 100) unlocked.Add("37");
            if (rank <= 25) unlocked.Add("38");
            if (rank == 1) unlocked.Add("39");
            return string.Concat(unlocked.Select(m => "medal[" + m + "]"));
        }

        string HighScoresLevelSelect(Account me)
        {
            List<string> friends = Friends(me.name);
            friends.Add(me.name);
            List<string> overall = new List<string>(), withFriends = new List<string>(), recent = new List<string>();
            foreach (Level level in levels)
            {
                string song = level.file.ToLower();
                List<Score> best = Best(song, u => true);
                if (best.Count > 0)
                    overall.Add(level.title + "[" + string.Join("|", best.Take(5).Select(Row)));
                withFriends.Add(level.title + "[" + string.Join("|", Best(song, u => friends.Contains(u)).Take(5).Select(Row)));
                recent.Add(level.title + "[" + string.Join("|", scores.Where(x => x.song == song).OrderByDescending(x => x.time).Take(5).Select(Row)));
            }
            // The overall section needs an entry in every song it names; a title no level has is ignored.
            if (overall.Count == 0)
                overall.Add("-[-,0,0");
            return string.Join("{", overall) + ";" + string.Join("{", withFriends) + ";" + string.Join("{", recent);
        }

        string HighScoresResults(Account me, string song)
        {
            List<Score> best = Best(song, u => true);
            if (best.Count == 0)
                return "-,0,0;-,0,0,0";
            int mine = Math.Max(0, best.FindIndex(x => x.user == me.name));
            int from = Math.Max(0, Math.Min(mine - 2, best.Count - 5));
            return string.Join("|", best.Take(10).Select(Row)) + ";" +
                string.Join("|", best.Skip(from).Take(5).Select((x, i) => Row(x) + "," + (from + i + 1)));
        }

        string AddFriend(Account me, string name)
        {
            bool remove = name.StartsWith("!");
            name = name.TrimStart('!');
            Friendship relation = Relation(me.name, name);
            if (remove)
            {
                friendships.Remove(relation);
                return "";
            }
            if (Find(name) == null || name == me.name)
                return "User does not exist";
            if (relation != null && relation.confirmed)
                return "User is already a friend";
            if (relation == null)
                friendships.Add(new Friendship { from = me.name, to = name });
            else if (relation.to == me.name)
                relation.confirmed = true;
            return "";
        }

        string ServerPing(Account me)
        {
            List<string> friendRows = new List<string>(), lastOnline = new List<string>();
            foreach (Friendship f in friendships.Where(x => x.from == me.name || (x.to == me.name && x.confirmed)))
            {
                Account a = Find(f.from == me.name ? f.to : f.from);
                friendRows.Add(a.name + "," + ChallengeLevel(a) + "," + a.cp + "," + a.wins + "," + a.losses + "," + a.streak + "," +
                    (Online(a) ? "online" : "offline") + "," + (f.confirmed ? 2 : 1));
                lastOnline.Add(a.lastSeen == default(DateTime) ? "Never online" : "Last online " + a.lastSeen.ToString("MMM d HH:mm"));
            }
            string requests = string.Join("|", friendships.Where(x => x.to == me.name && !x.confirmed).Select(x => x.from));
            string mails = string.Join("|", mail.Where(m => m.to == me.name).Select(m =>
                m.id + "~" + m.from + "~" + m.to + "~" + m.message + "~" + m.time.ToString("yyyy-MM-dd HH:mm") + "~" + (m.read ? 1 : 0)));
            return string.Join("|", challenges.Where(c => c.user.Contains(me.name)).Select(c => ChallengeRecord(me, c))) + ";" +
                string.Join("|", friendRows) + ";" + string.Join("|", lastOnline) + ";" + ChallengeLevel(me) + "|" + me.cp + ";" +
                mails + ";;" + (int)(me.playSeconds / 3600) + ";" + version + "," + alert + ";" + requests;
        }

        string ChallengeRecord(Account me, Challenge c)
        {
            int side = c.user[0] == me.name ? 0 : 1;
            Account other = Find(c.user[1 - side]);
            List<Challenge> between = challenges.Where(x => x.status == 2 && x.user.Contains(me.name) && x.user.Contains(other.name)).ToList();
            object[] fields = {
                c.user[0], c.user[1], c.percent[0], c.percent[1], c.song, c.status, c.id,
                c.points[0], c.af[0], c.pickups[0], c.deaths[0], c.overall[0], c.cp[0],
                c.points[1], c.af[1], c.pickups[1], c.deaths[1], c.overall[1], c.cp[1],
                c.goal, c.winner, c.completed, c.message, other.wins + "-" + other.losses,
                "W" + between.Count(x => x.winner == me.name) + "-L" + between.Count(x => x.winner == other.name),
                other.cp, ChallengeLevel(other), c.pbPoints[side], Math.Round(c.pbPercent[side], 2), ChallengeRank(other),
                Math.Max(0, 7 - (DateTime.Now - c.created).Days) + " days", c.viewed[0], c.viewed[1] };
            return string.Join("^", fields);
        }

        string ChallengeScore(Account me, Challenge c, Dictionary<string, string> form)
        {
            if (c == null || c.status == 2 || c.status == 3)
                return "";
            int side = c.user[0] == me.name ? 0 : 1;
            c.percent[side] = Num(form["param2"]);
            c.points[side] = (long)Num(form["param3"]);
            c.af[side] = Num(form["param4"]);
            c.pickups[side] = (int)Num(form["param5"]);
            c.deaths[side] = (int)Num(form["param6"]);
            c.overall[side] = (int)Num(form["param7"]);
            if (side == 1)
                c.status = 1;
            if (c.points[0] == -1 || c.points[1] == -1)
                return "";

            // Both played: the goal (0 points, 1 percent) decides; a quit (-999) loses.
            double first = c.goal == 1 ? c.percent[0] : c.points[0], second = c.goal == 1 ? c.percent[1] : c.points[1];
            c.status = 2;
            c.completed = DateTime.Now.ToString("yyyy-MM-dd");
            if (first == second)
            {
                c.winner = "Tie";
                return "";
            }
            int win = first > second ? 0 : 1;
            Account winner = Find(c.user[win]), loser = Find(c.user[1 - win]);
            c.winner = winner.name;
            c.cp[win] = 10;
            c.cp[1 - win] = -Math.Min(5, loser.cp);
            winner.cp += c.cp[win];
            loser.cp += c.cp[1 - win];
            winner.wins++;
            winner.streak++;
            loser.losses++;
            loser.streak = 0;
            return "";
        }

        string ChallengeLeaders(Account me)
        {
            List<Account> ranking = ChallengeRanking();
            Func<Account, int, string> row = (a, rank) => rank + "," + a.name + "," + ChallengeLevel(a) + "," + a.cp + "," + a.wins + "," + a.losses;
            int mine = ranking.IndexOf(me);
            int from = Math.Max(0, Math.Min(mine - 2, ranking.Count - 5));
            List<string> friends = Friends(me.name);
            return string.Join("|", ranking.Take(10).Select((a, i) => row(a, i + 1))) + ";" +
                string.Join("|", ranking.Skip(from).Take(5).Select((a, i) => row(a, from + i + 1))) + ";" +
                string.Join("|", ranking.Where(a => a == me || friends.Contains(a.name)).Select((a, i) => row(a, i + 1)));
        }

        bool Accepts(Account opponent, Account from)
        {
            return opponent.receive == 0 || (opponent.receive == 2 && Friends(opponent.name).Contains(from.name));
        }

        string ChallengeOpponent(Account me, string name, int minLevel, int maxLevel)
        {
            if (minLevel == -1)
                return Find(name) == null ? "" : name;
            List<Account> pool = accounts.Where(a => a != me && ChallengeLevel(a) >= minLevel && ChallengeLevel(a) <= maxLevel && Accepts(a, me)).ToList();
            return pool.Count == 0 ? "" : pool[random.Next(pool.Count)].name;
        }

        string IssueChallenge(Account me, string name, string song, string message, int goal)
        {
            Account opponent = Find(name);
            if (opponent == null || opponent == me)
                return "ERROR=That user does not exist.";
            if (!Accepts(opponent, me))
                return "ERROR=" + name + " does not accept challenges from you.";
            Challenge c = new Challenge { id = challenges.Count + 1, song = song, message = message, goal = goal, created = DateTime.Now };
            c.user[0] = me.name;
            c.user[1] = opponent.name;
            for (int side = 0; side < 2; side++)
            {
                Stats s = StatsOf(Find(c.user[side]), song);
                c.pbPoints[side] = (long)s.points;
                c.pbPercent[side] = s.score;
            }
            challenges.Add(c);
            return "";
        }

        string TickerNews(Account me)
        {
            List<string> friends = Friends(me.name);
            Func<Score, string> said = s => s.user + " scored " + s.points + " on " + (levels.FirstOrDefault(l => l.file.ToLower() == s.song)?.title ?? s.song);
            List<string> records = new List<string> { "Server news@" + string.Join("|", news) + "@0" };
            List<Score> latest = scores.OrderByDescending(s => s.time).Take(5).ToList();
            if (latest.Count > 0)
                records.Add("Latest scores@" + string.Join("|", latest.Select(said)) + "@1");
            List<Account> top = accounts.Where(a => a.stats.Values.Any(x => x.points > 0)).OrderByDescending(a => a.stats.Values.Sum(x => x.points)).Take(5).ToList();
            if (top.Count > 0)
                records.Add("Top players@" + string.Join("|", top.Select((a, i) => (i + 1) + ". " + a.name + " " + a.stats.Values.Sum(x => x.points))) + "@2");
            List<Score> ofFriends = scores.Where(s => friends.Contains(s.user)).OrderByDescending(s => s.time).Take(6).ToList();
            if (ofFriends.Count > 0)
                records.Add("Friends@" + string.Join("|", ofFriends.Select(said)) + "@3");
            records.Add("Players online@" + accounts.Count(Online) + " of " + accounts.Count + " players online@4");
            return string.Join(";", records) + ";";
        }
    }
}
