// Stand-in for the game's server: in-memory state (players, clans, chat, stone names, civ links, boards, matches) and each path's reply, in the format its caller in src/ parses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace GameServer
{
    public sealed class Store
    {
        /// <summary>Joins the messages of a reply read through Menus.CallScript (checkUnlocks, servertime, claiming, friends, Boards).</summary>
        public const string CallScriptSeparator = ":";
        public const int ClanLimit = 20;
        public const int RaidCooldownSeconds = 60;

        public sealed class Player
        {
            public int Num; public string Device, Name = "", CivName = "", Secret, Code, CivID = "", Artifacts = "";
            public int Trophies, Skulls, Entered; public Clan Clan; public DateTime LastRaid = DateTime.MinValue;
            public HashSet<Player> Friends = new HashSet<Player>();
        }
        public sealed class Clan
        {
            public int Id, Icon; public string Name, Tag, Motto, Invite; public bool Private; public DateTime Founded;
            public Player Admin; public List<Player> Members = new List<Player>(); public List<string[]> Chat = new List<string[]>();
            public int Trophies => Members.Sum(m => m.Trophies);
            public int Skulls => Members.Sum(m => m.Skulls);
        }
        public sealed class Civ { public string Id, Code, Name, Ruler; public long Stone, Gold, Deliveries; }
        public sealed class StoneName { public string Player, Name, Device; public DateTime When; }
        public sealed class Match { public int Id; public string Device, System, Mode, Name, Seed, Prefix, Action; }

        private readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
        public IEnumerable<Player> Players => players.Values;
        private readonly List<Clan> clans = new List<Clan>();
        private readonly Dictionary<int, StoneName> stones = new Dictionary<int, StoneName>();
        private readonly List<Civ> civs = new List<Civ>();
        private readonly Dictionary<string, List<string[]>> boards = new Dictionary<string, List<string[]>>();
        private readonly List<Match> matches = new List<Match>();
        private readonly Random rng = new Random();
        private int nextClan = 1, nextChat = 1;

        /// <summary>The tunes of Game.InitializeTune, in its order, with its defaults; SetTune changes one.</summary>
        private readonly List<KeyValuePair<string, float>> tunes = new List<KeyValuePair<string, float>>();

        public Store()
        {
            string[] names = { "TuneConquestWeek", "TuneAsyncRaidNotification", "TuneAsyncRaidSession", "TuneToughnessScalar", "TuneToughnessPower", "TuneBossHealthScalar", "TuneBossHealthPower", "TuneToolDamagePower", "TuneToolCostScalar", "TuneToolCostPower", "TuneAllowNaming", "TuneOilChance", "TuneArtifactChance", "TuneTimeBetweenVideos", "TuneArtifactShinyChance", "TuneBossHealthBase", "TuneToolCostBase", "TuneBoostUpgradeScalar", "TuneSculptorCostScalar", "TuneLevelScalar", "TuneLevelPower", "TuneTimeBetweenRaids", "TuneBoostChance", "TuneBoostsInPack", "TuneCritChance", "TuneCullScalar", "TuneCullMinimum", "TuneExcavateCost", "TuneIAPAmount0", "TuneIAPAmount1", "TuneIAPAmount2", "TuneIAPAmount3", "TuneIAPAmount4", "TuneTraderAppearance", "TuneRubyReduce", "TuneStoneStatuePower", "TuneStoneStatueScalar", "TuneiPadBossScalar", "TuneLowQualBossScalar", "TuneStoneStatuePowerFixed", "TuneGoldChance", "TuneStatuesBoost", "TuneRubyReducePower", "TuneRubyReduceMinimum", "TuneArtifactBoost", "TuneArtifactShinyMultiplier", "TuneIAPProAmount" };
            float[] values = { 0f, 1f, 5f, 2.2f, 1.5f, 125f, 1.5f, 1.5f, 12.9f, 1f, 1f, 0.005f, 0.0001f, 480f, 0.0025f, 0f, 0f, 2f, 1.2f, 11.3f, 1.05f, 180f, 0.008f, 50f, 0.01f, 0.2f, 0.2f, 200f, 500f, 1300f, 6000f, 17000f, 40000f, 1f, 1f, 5f, 500f, 1f, 1f, 3f, 0.002f, 0.005f, 1f, 0.5f, 0.004f, 6f, 2000f };
            for (int i = 0; i < names.Length; i++)
            {
                tunes.Add(new KeyValuePair<string, float>(names[i], values[i]));
            }
        }

        /// <summary>Registers a civilisation (what the companion civ game does) and returns its six-character link code.</summary>
        public string AddCiv(string name, string ruler)
        {
            string code = NewCode(6, c => civs.Any(v => v.Code == c));
            civs.Add(new Civ { Id = (1000 + civs.Count + 1).ToString(), Code = code, Name = name, Ruler = ruler });
            return code;
        }

        /// <summary>Sets one tune checkUnlocks.php sends (what an operator would do); false for an unknown tune.</summary>
        public bool SetTune(string name, float value)
        {
            int i = tunes.FindIndex(t => t.Key == name);
            if (i < 0) return false;
            tunes[i] = new KeyValuePair<string, float>(name, value);
            return true;
        }

        /// <summary>Reply to one request for the file name of its path, or null for an unknown path.</summary>
        public string Answer(string file, Dictionary<string, string> f)
        {
            // The player is the first of DeviceID, uID, tag or the bare query token that is
            // present, and an unknown ID makes a new player here, so any request with an ID
            // registers one; a non-empty PlayerName or CivName overwrites the stored name on every
            // call.
            string who = Get(f, "DeviceID") ?? Get(f, "uID") ?? Get(f, "tag") ?? Get(f, "");
            Player p = string.IsNullOrEmpty(who) ? null : Seen(who);
            if (p != null)
            {
                if (!string.IsNullOrEmpty(Get(f, "PlayerName"))) p.Name = Get(f, "PlayerName");
                if (!string.IsNullOrEmpty(Get(f, "CivName"))) p.CivName = Get(f, "CivName");
            }
            Clan clan = p?.Clan;
            switch (file)
            {
                // ----- clans -----
                case "CheckCrew.php":
                    if (p == null || clan == null) return "-1";
                    return YourCrew(clan, p);
                case "CrewCheck.php":
                    if (p == null) return "-1:";
                    return clan == null ? "-1:" + p.Secret : "1:" + YourCrew(clan, p) + ":" + p.Secret;
                case "CrewAdvanceSubtractCost.php":
                    if (p == null) return "-1";
                    p.Trophies = Int(f, "SoloTrophies");
                    p.Skulls = Int(f, "SoloSkulls");
                    return clan == null ? "-1" : YourCrew(clan, p);
                case "CrewAdvance.php":
                    if (p == null) return "-1:";
                    p.Skulls += Int(f, "Progress");
                    p.Trophies += Int(f, "Progress2");
                    SetArtifacts(p, Get(f, "ArtString"));
                    return "1:" + p.Secret;
                case "CrewUnfilled.php":
                    return string.Join("~", clans.Where(c => !c.Private && c.Members.Count < ClanLimit)
                        .OrderByDescending(c => c.Trophies).ThenByDescending(c => c.Id).Take(10).Select(Row));
                case "CrewSearch.php":
                {
                    Clan c = clans.FirstOrDefault(x => string.Equals(x.Invite, (Get(f, "InviteCode") ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
                    return c == null ? "0" : Row(c);
                }
                case "CrewCreate.php":
                {
                    bool colonReply = Get(f, "CrewIcon") != null;
                    string name = Get(f, "CrewName") ?? "", tag = Get(f, "CrewTag") ?? "";
                    if (p == null || Plain(name).Trim().Length == 0) return "-1";
                    if (Plain(tag).Trim().Length == 0) return "-6";
                    // Names and tags are compared unescaped and ignoring case, so "My%20Clan" and
                    // "my clan" clash: -1 is no player or an empty name, -6 an empty tag, -2 a
                    // taken name, -3 a taken tag.
                    if (clans.Any(c => Plain(c.Name).Equals(Plain(name), StringComparison.OrdinalIgnoreCase))) return "-2";
                    if (clans.Any(c => Plain(c.Tag).Equals(Plain(tag), StringComparison.OrdinalIgnoreCase))) return "-3";
                    Leave(p);
                    var made = new Clan
                    {
                        Id = nextClan++, Name = name, Tag = tag, Motto = Get(f, "CrewMotto") ?? "", Admin = p, Founded = DateTime.UtcNow,
                        Icon = Math.Max(0, Int(f, Get(f, "CrewIcon") != null ? "CrewIcon" : "Icon")),
                        Private = (Get(f, "IsPrivate") ?? Get(f, "CrewPrivacy")) == "1",
                        Invite = NewCode(8, c => clans.Any(x => x.Invite == c)),
                    };
                    made.Members.Add(p);
                    p.Clan = made;
                    clans.Add(made);
                    // A request that sends CrewIcon gets the "1:"-prefixed reply, and one that
                    // sends Icon gets the bare crew text.
                    return colonReply ? "1:" + YourCrew(made, p) : YourCrew(made, p);
                }
                case "CrewJoin.php":
                {
                    Clan c = clans.FirstOrDefault(x => x.Id == Int(f, "CrewID"));
                    if (p == null || c == null) return "-1";
                    if (c.Members.Contains(p)) return YourCrew(c, p);
                    if (c.Members.Count >= ClanLimit) return "-2";
                    if (c.Private && !string.Equals(c.Invite, (Get(f, "InviteCode") ?? "").Trim(), StringComparison.OrdinalIgnoreCase)) return "-1";
                    Leave(p);
                    c.Members.Add(p);
                    p.Clan = c;
                    return YourCrew(c, p);
                }
                case "CrewLeave.php":
                    if (p == null || clan == null) return "-1";
                    Leave(p);
                    return "1";
                case "CrewKick.php":
                {
                    if (p == null || clan == null || clan.Admin != p || clan.Id != Int(f, "CrewID")) return "-1";
                    Player target = clan.Members.FirstOrDefault(m => m.Num == Int(f, "KickNum") && m != p);
                    if (target == null) return "-2";
                    Leave(target);
                    return YourCrew(clan, p);
                }
                case "CrewMottoP.php":
                    if (p == null || clan == null || clan.Admin != p) return "-1";
                    clan.Motto = Get(f, "CrewMotto") ?? "";
                    clan.Private = Get(f, "CrewPrivacy") == "1";
                    return "1";
                case "CrewCivLink.php":
                    if (p == null || p.CivID == "") return "-1";
                    if (clan == null || clan.Id != Int(f, "CrewID")) return "-2";
                    return "1";
                case "LinkCrew.php":
                    if (p == null || clan == null || clan.Admin != p) return "-1";
                    return "1:" + YourCrew(clan, p);
                case "CrewChatSend.php":
                    if (p == null || clan == null) return "-1";
                    Say(clan, p, Get(f, "Message"));
                    return "1";
                case "CrewChatLoad.php":
                {
                    if (p == null || clan == null) return "-1";
                    int last = Int(f, "LastMessageID");
                    // Only the last 50 messages are used; the reply is the last message ID, then
                    // those newer than LastMessageID, then all 50, joined by --SECTION--.
                    var all = clan.Chat.Skip(Math.Max(0, clan.Chat.Count - 50)).ToList();
                    return LastId(clan) + "--SECTION--" + Lines(all.Where(l => int.Parse(l[0]) > last)) + "--SECTION--" + Lines(all);
                }
                case "SendMessage.php":
                case "GetMessages.php":
                {
                    if (p == null || clan == null) return "-1:" + (p?.Secret ?? "");
                    int last = Int(f, "LastMID");
                    if (file == "SendMessage.php") Say(clan, p, Get(f, "Message"));
                    return "1:" + LastId(clan) + ":" + Lines(clan.Chat.Where(l => int.Parse(l[0]) > last)) + ":" + p.Secret;
                }
                case "CrewGetLists.php":
                {
                    var order = Ranked(Int(f, "WhichList") != 0);
                    int rank = clan == null ? 0 : order.IndexOf(clan) + 1;
                    var rows = order.Take(10).ToList();
                    // Past tenth place, the clan above, the clan itself and the clan below are
                    // added: rank 15 skips 13 and adds indices 13 to 15, which are ranks 14 to 16.
                    if (rank > 10) rows.AddRange(order.Skip(rank - 2).Take(3));
                    var text = rows.Select(c => string.Join(";", Esc(c.Name), Esc(c.Tag), c.Trophies, c.Members.Count, c.Icon, c.Skulls));
                    return string.Join(",", text) + "--YOUR--" + rank;
                }
                case "CrewBoards.php":
                {
                    var order = Ranked(Int(f, "IsCareer") != 0);
                    int rank = clan == null ? 0 : order.IndexOf(clan) + 1;
                    string top = order.Count == 0 ? "0" : string.Join("~", order.Take(10).Select(Row));
                    // Indices rank-1, rank-2 and rank are the clan itself, the one above and the
                    // one below, and a missing place or an unranked player gives "0"; for rank 1
                    // that is the clan, "0", then the second clan.
                    string near = string.Join("~", new[] { rank - 1, rank - 2, rank }.Select(i => rank > 0 && i >= 0 && i < order.Count ? Row(order[i]) : "0"));
                    return top + "`" + near + "`" + rank + "`" + ConquestSecondsLeft() + "`" + order.Count;
                }

                // ----- stones, artifacts, raids -----
                case "SetResource.php":
                {
                    int id = Int(f, "ResourceID");
                    if (p == null || id <= 0) return "0";
                    if (stones.TryGetValue(id, out StoneName s)) return "-1:" + Esc(s.Player) + ":" + Esc(s.Name) + ":" + Day(s.When);
                    stones[id] = new StoneName { Player = Get(f, "PlayerName") ?? p.Name, Name = Get(f, "ResourceName") ?? "", Device = p.Device, When = DateTime.UtcNow };
                    return "1";
                }
                case "GetResources.php":
                {
                    var sb = new StringBuilder("1:" + stones.Count);
                    foreach (string part in (Get(f, "rIDs") ?? "").Split(','))
                    {
                        if (int.TryParse(part, out int id) && stones.TryGetValue(id, out StoneName s))
                            sb.Append(':').Append(string.Join(";", id, Seen(s.Device).Num, Esc(s.Player), Esc(s.Name), Day(s.When)));
                    }
                    return sb.ToString();
                }
                case "AddArtifacts.php":
                    if (p == null) return "-1:";
                    SetArtifacts(p, Get(f, "ArtString"));
                    return "1:" + p.Secret;
                case "Raid.php":
                {
                    if (p == null) return "0";
                    // With CrewID it is the idle fetch of who will raid you (CheckAsyncRaid), not a raid of yours: no cooldown.
                    bool own = Get(f, "CrewID") == null;
                    // A player's own raid may only repeat after 60 seconds, and a sooner one gets
                    // "x" without resetting the timer.
                    if (own && (DateTime.UtcNow - p.LastRaid).TotalSeconds < RaidCooldownSeconds) return "x";
                    // Opponents exclude the player, players with no name and the player's own
                    // clanmates, while a player with no clan can always be picked.
                    var pool = players.Values.Where(o => o != p && o.Name != "" && (o.Clan == null || o.Clan != p.Clan)).ToList();
                    if (pool.Count == 0) return "0";
                    Player opponent = pool[rng.Next(pool.Count)];
                    if (own) p.LastRaid = DateTime.UtcNow;
                    return string.Join("`", opponent.Num, Raw(opponent.Name), Raw(opponent.CivName), Raw(opponent.Clan?.Tag ?? ""), opponent.Clan?.Icon ?? 0);
                }

                // ----- civ link and deliveries -----
                case "LinkAccount.php":
                {
                    Civ c = civs.FirstOrDefault(v => v.Code == (Get(f, "CivFriend") ?? "").Trim().ToUpperInvariant());
                    if (p == null || c == null) return "-1";
                    p.CivID = c.Id;
                    p.CivName = c.Name;
                    return string.Join(":", "1", c.Id, Esc(Uri.EscapeDataString(c.Ruler)), Esc(Uri.EscapeDataString(c.Name)), c.Stone, c.Gold);
                }
                case "AddStuff.php":
                {
                    Civ c = p == null ? null : civs.FirstOrDefault(v => v.Id == p.CivID);
                    if (c == null) return "-1:" + (p?.Secret ?? "");
                    for (int k = 1; k <= 2; k++)
                    {
                        string n = k == 1 ? "" : "2";
                        if (Get(f, "StuffID" + n) == "1") c.Stone += Int(f, "StuffAmt" + n);
                        if (Get(f, "StuffID" + n) == "2") c.Gold += Int(f, "StuffAmt" + n);
                    }
                    c.Deliveries++;
                    return "1:" + p.Secret;
                }
                case "linkcode.php":
                {
                    Civ c = civs.FirstOrDefault(v => v.Code == (Get(f, "code") ?? "").Trim().ToUpperInvariant());
                    return c == null ? "0" : "CivID," + c.Id + ",CivName," + c.Name.Replace(",", " ");
                }
                case "endpoint.php":
                {
                    Civ c = civs.FirstOrDefault(v => v.Id == Get(f, "cid"));
                    if (c == null) return "-1";
                    c.Stone += Int(f, "stone");
                    c.Gold += Int(f, "gold");
                    c.Deliveries += Math.Max(1, Int(f, "games"));
                    return c.Name;
                }
                case "summary.php":
                {
                    Civ c = civs.FirstOrDefault(v => v.Id == Get(f, "cid"));
                    return c == null ? "" : c.Name + ": " + c.Stone + " stone, " + c.Gold + " gold, " + c.Deliveries + " deliveries";
                }

                // ----- time, unlocks, friends, prizes -----
                case "servertime.php":
                    return Now().ToString();
                case "firstScript.php":
                case "firstScriptAndroid.php":
                    return "1:" + Now();
                case "checkUnlocks.php":
                    if (p == null) return "0";
                    return string.Join(CallScriptSeparator, new[] { "2", p.Code, p.Secret, p.Entered.ToString() }
                        .Concat(tunes.Select(t => t.Value.ToString(CultureInfo.InvariantCulture))));
                case "claiming.php":
                    return p == null ? "0" : "1";
                case "friends.php":
                {
                    Player o = players.Values.FirstOrDefault(x => x.Code == (Get(f, "code") ?? "").ToUpperInvariant());
                    if (p == null || o == null) return "2";
                    if (o == p) return "4";
                    if (p.Friends.Contains(o)) return "3";
                    p.Friends.Add(o);
                    // Entered counts the players who have added this one by code, and checkUnlocks
                    // sends it as its fourth field.
                    o.Entered++;
                    return "1" + CallScriptSeparator + Esc(o.Name);
                }

                // ----- leaderboards -----
                case "Soards.php":
                {
                    if (p == null) return "0";
                    var list = Board(Get(f, "game"), Get(f, "cat"));
                    list.RemoveAll(e => e[0] == p.Device);
                    list.Add(new[] { p.Device, Get(f, "tag") ?? p.Name, Int(f, "score").ToString() });
                    return "1";
                }
                case "Boards.php":
                {
                    var list = Board(Get(f, "game"), Get(f, "cat")).OrderByDescending(e => long.Parse(e[2])).ToList();
                    int me = p == null ? -1 : list.FindIndex(e => e[0] == p.Device);
                    // The window starts six places above the player, or at the last seven entries
                    // when the player has no score, and holds up to 13; a player at index 10 gives
                    // a start of 4.
                    int from = me >= 0 ? Math.Max(0, me - 6) : Math.Max(0, list.Count - 7);
                    Func<IEnumerable<string[]>, string> fmt = es => string.Join(",", es.Select(e => Esc(e[1]).Replace("-", "%2D") + "-" + e[2]));
                    return fmt(list.Take(10)) + CallScriptSeparator + fmt(list.Skip(from).Take(13)) + CallScriptSeparator + from;
                }

                // ----- matches (multiplayer stand-in opponents) -----
                case "GameReport.php":
                    if (p == null) return "0";
                    matches.Add(new Match
                    {
                        Id = matches.Count + 1, Device = p.Device, System = Get(f, "SystemName") ?? "", Mode = Int(f, "GameMode").ToString(),
                        Name = Get(f, "PlayerName") ?? "", Seed = Int(f, "RandomSeed").ToString(), Prefix = Get(f, "MatchPrefix") ?? "", Action = Get(f, "MatchAction") ?? "",
                    });
                    return "1";
                case "GameSubmit.php":
                {
                    Match m = p == null ? null : matches.LastOrDefault(x => x.Device == p.Device);
                    if (m == null) return "0";
                    m.Action = Get(f, "MatchAction") ?? m.Action;
                    return "1";
                }
                case "GameRetrieve.php":
                {
                    var pool = matches.Where(m => p == null || m.Device != p.Device).Where(m => m.System == (Get(f, "SystemName") ?? m.System)).ToList();
                    Match pick = pool.FirstOrDefault(m => m.Id == Int(f, "OpponentDatabaseID")) ?? (pool.Count == 0 ? null : pool[rng.Next(pool.Count)]);
                    if (pick == null) return "";
                    return pick.Mode + "," + pick.Id + "," + Esc(pick.Name) + "," + pick.Seed + ",,,," + pick.Prefix + ",,,," + pick.Action;
                }
            }
            return null;
        }

        // ----- helpers -----

        private Player Seen(string device)
        {
            if (!players.TryGetValue(device, out Player p))
            {
                p = new Player
                {
                    Num = players.Count + 1, Device = device, Secret = Guid.NewGuid().ToString("N").Substring(0, 16),
                    Code = NewCode(6, c => players.Values.Any(x => x.Code == c)),
                };
                players[device] = p;
            }
            return p;
        }

        private void Leave(Player p)
        {
            Clan c = p.Clan;
            if (c == null) return;
            c.Members.Remove(p);
            p.Clan = null;
            // An emptied clan is removed; when the admin leaves, the member with the most trophies
            // takes over, the earliest in member order on a tie.
            if (c.Members.Count == 0) clans.Remove(c);
            else if (c.Admin == p) c.Admin = c.Members.OrderByDescending(m => m.Trophies).First();
        }

        private void Say(Clan c, Player p, string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            c.Chat.Add(new[] { (nextChat++).ToString(), p.Name, text });
        }

        private static int LastId(Clan c) => c.Chat.Count == 0 ? 0 : int.Parse(c.Chat[c.Chat.Count - 1][0]);

        private static string Lines(IEnumerable<string[]> lines) => string.Join(";", lines.Select(l => Esc(l[1]) + "," + Esc(l[2])));

        private static void SetArtifacts(Player p, string art)
        {
            if (art != null && art.All(ch => char.IsDigit(ch) || ch == '-')) p.Artifacts = art;
        }

        private List<Clan> Ranked(bool career) =>
            (career ? clans.OrderByDescending(c => c.Trophies).ThenByDescending(c => c.Skulls) : clans.OrderByDescending(c => c.Skulls).ThenByDescending(c => c.Trophies))
            .ThenBy(c => c.Id).ToList();

        private List<string[]> Board(string game, string cat)
        {
            string key = (game ?? "") + "/" + (cat ?? "");
            if (!boards.TryGetValue(key, out var list)) boards[key] = list = new List<string[]>();
            return list;
        }

        /// <summary>ParseYourCrew: ID;Name;IndexYou;IndexAdmin;members(^);Invite;Count;Icon;Tag;Motto;Private;Founded;ConquestSecondsLeft.</summary>
        private static string YourCrew(Clan c, Player you)
        {
            string members = string.Join("^", c.Members.Select(m => string.Join(",", m.Num, Esc(m.Name), m.Skulls, m.Trophies, m.Artifacts)));
            return string.Join(";", c.Id, Esc(c.Name), c.Members.IndexOf(you), c.Members.IndexOf(c.Admin), members, c.Invite, c.Members.Count,
                c.Icon, Esc(c.Tag), Esc(c.Motto), c.Private ? 1 : 0, Day(c.Founded), ConquestSecondsLeft());
        }

        /// <summary>ParseUnfilled: AdminName;Name;MemberCount;Icon;Tag;Motto;ID;Private;Skulls,Trophies.</summary>
        private static string Row(Clan c) =>
            string.Join(";", Esc(c.Admin.Name), Esc(c.Name), c.Members.Count, c.Icon, Esc(c.Tag), Esc(c.Motto), c.Id, c.Private ? 1 : 0, c.Skulls + "," + c.Trophies);

        /// <summary>Conquest weeks end on Monday 00:00 UTC.</summary>
        private static int ConquestSecondsLeft()
        {
            DateTime now = DateTime.UtcNow;
            // This gives the days until the next Monday, and on a Monday it is 0, so the end moves
            // a full week on: Monday 10:00 UTC leaves 6 days 14 hours.
            int days = ((int)DayOfWeek.Monday - (int)now.DayOfWeek + 7) % 7;
            DateTime end = now.Date.AddDays(days == 0 ? 7 : days);
            return (int)(end - now).TotalSeconds;
        }

        private static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        private static string Day(DateTime d) => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        /// <summary>Names arrive escaped by the client; this only percent-escapes the reply separators left in them.</summary>
        public static string Esc(string s)
        {
            var sb = new StringBuilder();
            foreach (char ch in s ?? "")
            {
                if (";,:~^|`\r\n".IndexOf(ch) >= 0) sb.Append('%').Append(((int)ch).ToString("X2"));
                else sb.Append(ch);
            }
            return sb.ToString();
        }

        /// <summary>Plain text of an escaped name (Raid.php's caller shows the fields as they come).</summary>
        public static string Plain(string s)
        {
            try { return Uri.UnescapeDataString((s ?? "").Replace('+', ' ')); }
            catch (Exception) { return s ?? ""; }
        }

        private static string Raw(string s) => Plain(s).Replace("`", "'");

        private string NewCode(int length, Func<string, bool> taken)
        {
            // The set has no I, O, 0 or 1, and codes are drawn again until taken reports one free.
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            string code;
            do
            {
                var sb = new StringBuilder();
                for (int i = 0; i < length; i++) sb.Append(chars[rng.Next(chars.Length)]);
                code = sb.ToString();
            } while (taken(code));
            return code;
        }

        private static string Get(Dictionary<string, string> f, string name) => f.TryGetValue(name, out string v) ? v : null;

        private static int Int(Dictionary<string, string> f, string name)
        {
            string v = Get(f, name);
            if (v == null) return 0;
            if (int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
            // A missing or unreadable field counts as 0, and a decimal such as "2.7" is cut to 2.
            return double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;
        }
    }
}
