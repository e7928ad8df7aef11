// Stand-in for the game's servers: the in-memory state (players, clans, tables, switches), seeded from the data assets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>One player as the server keeps it.</summary>
    public sealed class Account
    {
        public UserData User = new UserData();
        public UserAccountData Info = new UserAccountData();
        public UserSaveData Save = new UserSaveData();
        public UserResourceData Res = new UserResourceData();
        public List<UserDailyingData> Daily = new List<UserDailyingData>();
        public List<UserCardData> Cards = new List<UserCardData>();
        public List<CardDeckData> Decks = new List<CardDeckData>();
        public List<UserRoomData> Rooms = new List<UserRoomData>();
        public List<ClearStageData> Clears = new List<ClearStageData>();
        public UserBasecampData Basecamp = new UserBasecampData();
        public List<UserBuffData> Buffs = new List<UserBuffData>();
        public List<UserInventoryData> Inventory = new List<UserInventoryData>();
        public List<UserTutorialData> Tutorials = new List<UserTutorialData>();
        public List<UserMissionData> Missions = new List<UserMissionData>();
        public List<MailData> Mail = new List<MailData>();
        public List<TimerData> AdTimers = new List<TimerData>();
        public List<string> Friends = new List<string>();
        /// <summary>Friend requests this player sent, and the ones sent to this player.</summary>
        public List<string> SentRequests = new List<string>(), ReceivedRequests = new List<string>();
        public string FcmToken, TransferCode, ClientAddress, ChatLastSeen;
        public DateTime? LastAttendance, DailyMissionReset, ClanLeftAt;

        public string Id => User.id;
        public UserRoomData Room(string id) => Rooms.FirstOrDefault(r => r.id == id);
        public UserCardData Card(string id) => Cards.FirstOrDefault(c => c.id == id);
        public UserMissionData Mission(string id)
        {
            UserMissionData m = Missions.FirstOrDefault(x => x.id == id);
            if (m == null) Missions.Add(m = new UserMissionData { id = id });
            return m;
        }
    }

    /// <summary>A clan: its data, members (joined), applicants and chat history.</summary>
    public sealed class Clan
    {
        public ClanData Data = new ClanData();
        public List<string> Members = new List<string>(), Applicants = new List<string>();
        public List<ChatData> Chat = new List<ChatData>();
    }

    /// <summary>A request as the server saw it (tests read State.Requests).</summary>
    public sealed class RequestRecord
    {
        public string Path, Cmd;
        public IReadOnlyDictionary<string, string> Form;
        public int ResultCode;
        public string Reply;
    }

    /// <summary>A push message the server would send through FCM ("Friend Add Auth", "Friend Delete").</summary>
    public sealed class Push
    {
        public string ToUserId, Cmd, ResponseData;
    }

    /// <summary>A bundle the CDN holds.</summary>
    public sealed class Bundle
    {
        public BundleData Data;
        public byte[] Bytes;
    }

    public sealed class ServerState
    {
        /// <summary>Every request and chat frame is handled under this lock; tests take it too when they change the state.</summary>
        public readonly object Sync = new object();

        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        /// <summary>Platform (sign-in) id to game user id.</summary>
        public readonly Dictionary<string, string> Platforms = new Dictionary<string, string>();
        public readonly List<Clan> Clans = new List<Clan>();
        public readonly List<RequestRecord> Requests = new List<RequestRecord>();
        public readonly HashSet<string> UsedTransactions = new HashSet<string>();
        /// <summary>The store's answer to a receipt: true only for a transaction the store issued. Refuses all until pointed at a store.</summary>
        public Func<string, bool> StoreIssued = transactionId => false;
        public readonly List<Push> Pushes = new List<Push>();

        // Game tables, from the data assets.
        public List<CardData> CardTable = new List<CardData>();
        public Dictionary<int, CardLevelInfo> CardLevels = new Dictionary<int, CardLevelInfo>();
        public List<RoomDataInfo> RoomTable = new List<RoomDataInfo>();
        public Dictionary<string, RoomUpgradeCostDataInfo> RoomCosts = new Dictionary<string, RoomUpgradeCostDataInfo>();
        public List<UserLevelInfo> Levels = new List<UserLevelInfo>();
        public List<ShopGemData> ShopGems = new List<ShopGemData>();
        public List<ShopCoinData> ShopCoins = new List<ShopCoinData>();
        public List<ShopEnergyData> ShopEnergies = new List<ShopEnergyData>();
        public List<CubeData> Cubes = new List<CubeData>();
        public List<MissionDataInfo> MissionTable = new List<MissionDataInfo>();
        public List<ChapterData> Chapters = new List<ChapterData>();
        public List<BasecampLevelData> BasecampLevels = new List<BasecampLevelData>();
        public List<DailyingAttendanceEventData> Attendance = new List<DailyingAttendanceEventData>();
        public List<NoticeData> Notices = new List<NoticeData>();
        public int NoticeVersion = 1;
        /// <summary>A new account (/account/userCreate) starts as a copy of this, with its own id and no name, tutorial, clan or progress.</summary>
        public UserDataInfo NewPlayer = new UserDataInfo();
        public List<MailData> NewPlayerMail = new List<MailData>();
        /// <summary>Coins a new player's workshop holds at first.</summary>
        public const int NewPlayerCoinStock = 100;

        // CDN.
        public int BundleVersion = 1;
        public readonly List<Bundle> Bundles = new List<Bundle>();

        // Switches the tests set.
        /// <summary>Not null: /check/server answers 4 with this notice text.</summary>
        public string Maintenance;
        /// <summary>Not null: /check/appVersion answers 4 to an older appVersion.</summary>
        public string RequiredAppVersion;
        /// <summary>path (or "*") to [code, times left]: the next requests there answer that code instead (see GameServer.Fail).</summary>
        public readonly Dictionary<string, int[]> Failures = new Dictionary<string, int[]>();
        public Random Random = new Random(1);
        public int GemMax = int.MaxValue;
        public int FriendMax = 50;
        public int ClanMemberMax = 30;
        public string ClanCreateCostType = "COIN";
        public int ClanCreateCost = 100;
        public int ClanRejoinWaitSeconds = 0;
        public int AdResetSeconds = 600;
        public int AdGemReward = 5;
        public int BuffProduceSeconds = 60;
        public int BuffGemPrice = 30;
        public int BasecampUpgradeSeconds = 60;
        public int PvpCubeKeys = 5;
        public int RankingSize = 50;
        /// <summary>A timer counts as finished this many seconds before its end (the client's clock runs on frame time).</summary>
        public int TimerToleranceSeconds = 2;

        // The clock: Clock if set, else the frozen time or the wall clock, plus Offset.
        public Func<DateTime> Clock;
        public DateTime? FrozenTime;
        public TimeSpan Offset;
        public DateTime Now
        {
            get
            {
                DateTime t = (Clock != null ? Clock() : FrozenTime ?? DateTime.Now) + Offset;
                return new DateTime(t.Ticks - t.Ticks % TimeSpan.TicksPerSecond, t.Kind);
            }
        }

        public static string Format(DateTime time) => time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        public static DateTime ParseTime(string text) =>
            DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime t) ? t : DateTime.MinValue;

        int nextId = 1;
        public string NewId(string prefix)
        {
            string id;
            do id = prefix + (nextId++).ToString(CultureInfo.InvariantCulture); while (Accounts.ContainsKey(id) || Clans.Any(c => c.Data.clanId == id));
            return id;
        }

        public Account Find(string userId) => userId != null && Accounts.TryGetValue(userId, out Account a) ? a : null;
        public Clan FindClan(string clanId) => Clans.FirstOrDefault(c => c.Data.clanId == clanId);

        public void MapPlatform(string platformId, string userId) { if (!string.IsNullOrEmpty(platformId)) Platforms[platformId] = userId; }

        // ---- rules shared by the handlers ----

        /// <summary>Storage cap from the storage room's level row (valuse[0]); no storage room, no cap.</summary>
        public int StorageMax(Account a, string storageRoomId)
        {
            RoomUpgradeCostData row = RoomRow(a.Room(storageRoomId));
            return row != null && row.valuse.Count > 0 ? row.valuse[0] : int.MaxValue;
        }

        /// <summary>The cost row of a room at its level (row level-1), as the client reads it.</summary>
        public RoomUpgradeCostData RoomRow(UserRoomData room)
        {
            if (room == null || room.level < 1 || !RoomCosts.TryGetValue(room.id, out var info)) return null;
            return room.level - 1 < info.roomUpgradeCostDataList.Count ? info.roomUpgradeCostDataList[room.level - 1] : null;
        }

        public CardUpgradeCost CardCost(CardData card, int index)
        {
            if (card == null || !CardLevels.TryGetValue(card.cardRankType, out var info) || index < 0 || index >= info.cardUpgradeCostList.Count) return null;
            return info.cardUpgradeCostList[index];
        }

        /// <summary>Adds experience; a level needs Levels[level-1].experience, and Levels.Count is the top level.</summary>
        public void AddExperience(Account a, int amount)
        {
            a.User.experience += amount;
            while (a.User.level >= 1 && a.User.level < Levels.Count && Levels[a.User.level - 1].experience > 0
                   && a.User.experience >= Levels[a.User.level - 1].experience)
            {
                a.User.experience -= Levels[a.User.level - 1].experience;
                a.User.level++;
            }
        }

        public static int GemsForTime(TimeSpan rest) => rest.TotalSeconds <= 0 ? 0 : Convert.ToInt32(rest.TotalSeconds / 60d);

        public bool TimerDone(TimerData timer) =>
            !string.IsNullOrEmpty(timer.endTime) && ParseTime(timer.endTime) <= Now.AddSeconds(TimerToleranceSeconds);

        public TimerData NewTimer(string id, int seconds) =>
            new TimerData { timerId = id, startTime = Format(Now), endTime = Format(Now.AddSeconds(seconds)), executeTime = seconds };

        /// <summary>Puts one reward into the player's holdings: GEM into resources, the rest as an inventory item. Returns what changed.</summary>
        public object GiveReward(Account a, int rewardType, string rewardId, int rewardCnt, out string type)
        {
            string name = Enums.RewardName(rewardType);
            if (name == "GEM")
            {
                a.Res.gem += rewardCnt;
                type = "GetResourceData";
                return new RewardResourceData { resourceType = "GEM", changeAmount = rewardCnt, currentAmount = a.Res.gem };
            }
            string itemId = string.IsNullOrEmpty(rewardId) ? name : rewardId;
            UserInventoryData item = a.Inventory.FirstOrDefault(i => i.id == itemId && i.rewardType == rewardType && i.rewardCnt == rewardCnt);
            if (item == null) a.Inventory.Add(item = new UserInventoryData { id = itemId, rewardType = rewardType, rewardCnt = rewardCnt });
            item.cnt++;
            type = "UserInventoryData";
            return item;
        }

        /// <summary>Opens a cube: cardCnt random cards of each listed rank, added to the player's cards.</summary>
        public void OpenCube(Account a, CubeData cube, List<CardData> opened, List<UserCardData> newCards)
        {
            foreach (CubeCardData slot in cube?.cubeCardDataList ?? new List<CubeCardData>())
            {
                int rank = Enums.Parse("CARD_RANK_TYPE", slot.CARD_RANK_TYPE);
                List<CardData> pool = CardTable.Where(c => c.cardRankType == rank).ToList();
                int.TryParse(slot.cardCnt, out int count);
                for (int i = 0; i < count && pool.Count > 0; i++)
                {
                    CardData card = pool[Random.Next(pool.Count)];
                    opened.Add(card);
                    UserCardData owned = a.Card(card.id);
                    if (owned == null)
                    {
                        a.Cards.Add(owned = new UserCardData { id = card.id, level = 1, cnt = 0 });
                        newCards.Add(owned);
                    }
                    else owned.cnt++;
                }
            }
        }

        /// <summary>The player's cards in the card table's order (the order the client's card list has).</summary>
        public List<UserCardData> CardsInTableOrder(Account a) =>
            a.Cards.OrderBy(c => { int i = CardTable.FindIndex(t => t.id == c.id); return i < 0 ? int.MaxValue : i; }).ToList();

        public CubeData CheapestCube() => Cubes.OrderBy(c => c.price).FirstOrDefault();

        // ---- seeding ----

        /// <summary>Reads the data assets under resourcesRoot (Assets/Resources/&lt;path&gt;.json); a missing file leaves its table empty.</summary>
        public void Seed(string resourcesRoot)
        {
            JsonNode Asset(string path)
            {
                string file = Path.Combine(resourcesRoot ?? "", path + ".json");
                return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) : null;
            }
            List<T> ListOf<T>(string path) => Json.Read<List<T>>(Asset(path)?["list"]) ?? new List<T>();
            Dictionary<string, T> DictOf<T>(string path) => Json.Read<Dictionary<string, T>>(Asset(path)?["dictionary"]) ?? new Dictionary<string, T>();

            CardTable = ListOf<CardData>("CardDataList");
            foreach (var pair in DictOf<CardLevelInfo>("CardLevelInfoDictionary"))
            {
                int rank = Enums.Parse("CARD_RANK_TYPE", pair.Key);
                pair.Value.cardType = rank >= 0 ? rank : pair.Value.cardType;
                CardLevels[pair.Value.cardType] = pair.Value;
            }
            RoomTable = ListOf<RoomDataInfo>("RoomDataInfoList");
            foreach (var pair in DictOf<RoomUpgradeCostDataInfo>("RoomUpgradeCostDataInfoDictionary"))
            {
                if (string.IsNullOrEmpty(pair.Value.roomId)) pair.Value.roomId = pair.Key;
                RoomCosts[pair.Value.roomId] = pair.Value;
            }
            Levels = ListOf<UserLevelInfo>("UserLevelInfoList");
            ShopGems = ListOf<ShopGemData>("ShopGemDataList");
            ShopCoins = ListOf<ShopCoinData>("ShopCoinDataList");
            ShopEnergies = ListOf<ShopEnergyData>("ShopEnergyDataList");
            Cubes = ListOf<CubeData>("CubeDataList");
            MissionTable = ListOf<MissionDataInfo>("MissionDataInfoList");
            Chapters = ListOf<ChapterData>("ChapterDataList");
            BasecampLevels = ListOf<BasecampLevelData>("BasecampLevelDataList");
            Attendance = ListOf<DailyingAttendanceEventData>("DailyingAttendanceEventDataList");
            Notices = ListOf<NoticeData>("NoticeDataList");
            NewPlayerMail = ListOf<MailData>("MailDataList");

            // The CDN's bundle: the full illustrations, each a view as the engine stand-in's AssetBundle reads them.
            string illustrations = Path.Combine(resourcesRoot ?? "", "FullIllustSpine");
            if (Directory.Exists(illustrations))
            {
                var assets = new JsonObject();
                foreach (string file in Directory.GetFiles(illustrations, "*.prefab.json").OrderBy(f => f))
                    assets[Path.GetFileName(file).Replace(".prefab.json", "")] = JsonNode.Parse(File.ReadAllText(file));
                byte[] bytes = Encoding.UTF8.GetBytes(new JsonObject { ["assets"] = assets }.ToJsonString());
                Bundles.Add(new Bundle
                {
                    Data = new BundleData { bundleName = "FullIllustSpine", bundleVersion = 1, bundlePath = "bundles", bundleFileName = "fullillustspine", bundleFileSize = bytes.LongLength },
                    Bytes = bytes,
                });
            }

            // The seeded player.
            UserDataInfo info = Json.Read<UserDataInfo>(Asset("UserDataInfo")?["scriptObject"]) ?? new UserDataInfo();
            if (string.IsNullOrEmpty(info.userData.id)) info.userData.id = "player1";
            // A new player owns the five first rooms at roomIndex 0-4 (the first-run tutorial hides energyStorage,
            // energyProduction and itemStorage and shows them as its three builds), with coins waiting in the workshop
            // for the tutorial's first collect.
            string[] firstRooms = { "coinProduction", "coinStorage", "energyStorage", "energyProduction", "itemStorage" };
            NewPlayer = Json.Clone(info);
            NewPlayer.userRoomDataList.RemoveAll(r => Array.IndexOf(firstRooms, r.id) < 0);
            foreach (UserRoomData room in NewPlayer.userRoomDataList)
            {
                room.level = 1;
                room.roomIndex = Array.IndexOf(firstRooms, room.id);
                room.productCnt = room.id == "coinProduction" ? NewPlayerCoinStock : 0;
                room.upgradeTimerData = new TimerData();
                room.productTimerData = new TimerData();
            }
            Account player = FromInfo(info, Json.Clone(NewPlayerMail));
            foreach (var pair in DictOf<UserMissionData>("UserMissionDataDictionary"))
            {
                if (string.IsNullOrEmpty(pair.Value.id)) pair.Value.id = pair.Key;
                player.Missions.Add(pair.Value);
            }
            Accounts[player.Id] = player;
            MapPlatform(player.Info.googleId, player.Id);
            MapPlatform(player.Info.appleId, player.Id);

            // Other players (friend search, ranking, clan members); they hold a new player's rooms and cards, so they can log in too.
            foreach (UserData other in ListOf<UserData>("UserDataList"))
            {
                if (string.IsNullOrEmpty(other.id) || Accounts.ContainsKey(other.id)) continue;
                UserDataInfo holdings = Json.Clone(NewPlayer);
                holdings.userData = other;
                holdings.userAccountData = new UserAccountData { id = other.id };
                Accounts[other.id] = FromInfo(holdings, new List<MailData>());
            }

            // Clans, with their members and applicants taken from the players' clan fields.
            var clans = ListOf<ClanData>("ClanDataList");
            ClanData own = Json.Read<ClanData>(Asset("ClanData")?["scriptObject"]);
            if (own != null && !string.IsNullOrEmpty(own.clanId) && clans.All(c => c.clanId != own.clanId)) clans.Add(own);
            foreach (ClanData data in clans)
            {
                var clan = new Clan { Data = data };
                foreach (Account a in Accounts.Values.Where(x => x.User.clanId == data.clanId))
                {
                    if (a.User.clanState == Enums.ClanState("JOIN")) clan.Members.Add(a.Id);
                    else if (a.User.clanState == Enums.ClanState("SUBSCRIPTION")) clan.Applicants.Add(a.Id);
                }
                if (!string.IsNullOrEmpty(data.masterId) && !clan.Members.Contains(data.masterId) && Accounts.ContainsKey(data.masterId))
                    clan.Members.Insert(0, data.masterId);
                Clans.Add(clan);
                RefreshClan(clan);
            }
        }

        public Account FromInfo(UserDataInfo info, List<MailData> mail)
        {
            var a = new Account
            {
                User = info.userData, Info = info.userAccountData, Save = info.userSaveData, Res = info.userResourceData,
                Daily = info.userDailyingDataList, Cards = info.userCardDataList, Decks = info.cardDecks, Rooms = info.userRoomDataList,
                Clears = info.clearStageDataList, Basecamp = info.userBasecampData, Buffs = info.userBuffDataList,
                Inventory = info.userInventoryDataList, Tutorials = info.userTutorialDataList, Mail = mail,
            };
            if (string.IsNullOrEmpty(a.Info.id)) a.Info.id = a.Id;
            if (a.Daily.Count < Attendance.Count)
                for (int i = a.Daily.Count; i < Attendance.Count; i++) a.Daily.Add(new UserDailyingData { index = i + 1 });
            return a;
        }

        /// <summary>Recomputes a clan's member count and master name, and copies its name and points to the members.</summary>
        public void RefreshClan(Clan clan)
        {
            clan.Data.memberCnt = clan.Members.Count;
            if (clan.Data.memberMaxCnt <= 0) clan.Data.memberMaxCnt = ClanMemberMax;
            Account master = Find(clan.Data.masterId);
            if (master != null) clan.Data.masterName = master.User.name;
            foreach (string id in clan.Members.Concat(clan.Applicants))
            {
                Account a = Find(id);
                if (a == null) continue;
                a.User.clanId = clan.Data.clanId;
                a.User.clanName = clan.Data.clanName;
                a.User.clanPoint = clan.Data.clanPoint;
            }
        }

        /// <summary>Takes a player out of any clan (state NONE).</summary>
        public void ClearClan(Account a)
        {
            a.User.clanId = "";
            a.User.clanName = "";
            a.User.clanPoint = 0;
            a.User.clanRank = Enums.Member;
            a.User.clanState = Enums.ClanState("NONE");
        }
    }
}
