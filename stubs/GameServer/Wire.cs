// Stand-in for the game's servers: the payload shapes they send (field names as the scripts declare them), the form reader, the reply builder and the result codes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace GameServer
{
    // Payload shapes. Enum fields are ints, as Unity's JsonUtility writes them.
    public class UserData { public int selectCardDeck; public string id = ""; public string country = ""; public string lastConnectionTime = ""; public int level; public int experience; public string name = ""; public int rankingPoint; public string clanId = ""; public string clanName = ""; public int clanPoint; public int clanRank; public int clanState; public int rankingAll; public int rankingLocal; }
    public class UserAccountData { public string id = ""; public string device = ""; public string os = ""; public string osVersion = ""; public string appleId = ""; public string googleId = ""; }
    public class UserSaveData { public int cardKeyCnt; public bool firstPurchase; public int noticeVersion; }
    public class UserResourceData { public int energy; public int coin; public int gem; }
    public class UserDailyingData { public int index; public bool rewardCheck; }
    public class UserCardData { public string id = ""; public int level; public int cnt; }
    public class CardDeckData { public List<string> cards = new List<string>(); }
    public class TimerData { public string timerId = ""; public string startTime = ""; public string endTime = ""; public int executeTime; }
    public class UserRoomData { public string id = ""; public int level; public int roomIndex; public TimerData upgradeTimerData = new TimerData(); public string productName = ""; public int productCnt; public TimerData productTimerData = new TimerData(); public List<string> roomCharacterList = new List<string>(); }
    public class ClearStageData { public int difficulty; public int chapterNumber; public int stageNumber; public int acquiredStar; }
    public class UserBasecampData { public int attackPointLevel; public int healthPointLevel; public int coreProduceSpeedLevel; }
    public class UserBuffData { public string id = ""; public int cnt; }
    public class UserInventoryData { public string id = ""; public int cnt; public int rewardCnt; public int rewardType; }
    public class UserTutorialData { public string tutorialId = ""; public bool progressedValue; }
    public class UserMissionData { public string id = ""; public int cnt; public int receiveCnt; }
    public class UserDataInfo
    {
        public UserSaveData userSaveData = new UserSaveData(); public List<CardDeckData> cardDecks = new List<CardDeckData>(); public UserData userData = new UserData();
        public UserAccountData userAccountData = new UserAccountData(); public UserResourceData userResourceData = new UserResourceData();
        public List<UserDailyingData> userDailyingDataList = new List<UserDailyingData>(); public List<UserCardData> userCardDataList = new List<UserCardData>();
        public List<UserRoomData> userRoomDataList = new List<UserRoomData>(); public List<ClearStageData> clearStageDataList = new List<ClearStageData>();
        public UserBasecampData userBasecampData = new UserBasecampData(); public List<UserBuffData> userBuffDataList = new List<UserBuffData>();
        public List<UserInventoryData> userInventoryDataList = new List<UserInventoryData>(); public List<UserTutorialData> userTutorialDataList = new List<UserTutorialData>();
    }
    public class MailData { public int mailId; public int rewardType; public string rewardId = ""; public int rewardCnt; public string sendTime = ""; public string title = ""; public string contents = ""; public string sender = ""; }
    public class NoticeData { public int noticeId; public string getTime = ""; public string title = ""; public string contents = ""; }
    public class DailyingAttendanceEventData { public int rewardType; public string rewardId = ""; public int rewardCnt; }
    public class RewardResourceData { public string resourceType = ""; public int changeAmount; public int currentAmount; }
    public class RemainingTimeData { public int index; public int timeValue; }
    public class ChatData { public string id = ""; public string name = ""; public int level; public string chat = ""; public string sendTime = ""; }
    public class ClanData { public string clanId = ""; public string clanName = ""; public string masterId = ""; public string masterName = ""; public int memberCnt; public int memberMaxCnt; public int weekRanking; public int clanPoint; public string clanIconName = ""; public string clanDescription = ""; }
    public class CardData { public string id = ""; public int cardType; public int core; public int cardRankType; public string position = ""; public List<string> iconTagList = new List<string>(); }
    public class CardUpgradeCost { public int cardLevel; public int cardCnt; public int coin; public int experience; public int energy; }
    public class CardLevelInfo { public int cardType; public List<CardUpgradeCost> cardUpgradeCostList = new List<CardUpgradeCost>(); }
    public class RoomUpgradeCostData { public int roomLevel; public int needUerLevel; public int gem; public int coin; public int time; public int experience; public List<int> valuse = new List<int>(); }
    public class RoomUpgradeCostDataInfo { public string roomId = ""; public List<RoomUpgradeCostData> roomUpgradeCostDataList = new List<RoomUpgradeCostData>(); }
    public class RoomDataInfo { public string id = ""; public int productType; public string color = ""; public string bgColor = ""; public bool useCardPopup; public int needCoin; public int needGem; public int buildTime; public int needUserLevel; }
    public class UserLevelInfo { public int experience; }
    public class ShopGemData { public string gemId = ""; public int price; public int cnt; }
    public class ShopCoinData { public string coinId = ""; public int percent; public int price; public int addToPrice; }
    public class ShopEnergyData { public string energyId = ""; public int percent; public int price; public int addToPrice; }
    public class CubeCardData { public string CARD_RANK_TYPE = ""; public string cardCnt = ""; }
    public class CubeData { public string cubeId = ""; public int price; public List<CubeCardData> cubeCardDataList = new List<CubeCardData>(); }
    public class MissionData { public int rewardType; public string rewardId = ""; public int rewardCnt; public int goalCnt; }
    public class MissionDataInfo { public string id = ""; public string missionTitle = ""; public string missionContent = ""; public int missionType; public List<MissionData> missionDataList = new List<MissionData>(); }
    public class MissionMessageData { public string missionId = ""; public int changeValue; public int currentValue; }
    public class StageData { public int chapterId; public int stageId; public int difficultyValue; public int getExp; public int getCoin; public bool isLobbyBeforeStory; public bool isBattleBeforeStory; public bool isBattleAfterStory; public bool isLobbyAfterStory; }
    public class ChapterData { public string id = ""; public string color = ""; public string outLineColor = ""; public string bgColor = ""; public List<StageData> stageDataList = new List<StageData>(); }
    public class BasecampLevelData { public int level; public int attackPoint; public int attackPointPrice; public int healthPoint; public int healthPointPrice; public float coreProduceSpeed; public int coreProduceSpeedPrice; }
    public class ChattingSocketData { public string userId = ""; public int protocol; public string data = ""; public string time = ""; }
    public class BundleData { public string bundleName = ""; public int bundleVersion; public string bundlePath = ""; public string bundleFileName = ""; public long bundleFileSize; }
    public class BundleList { public int version; public List<BundleData> bundleDataList = new List<BundleData>(); }
    public class BundleCheckResult { public int resultCode; public int version; public List<BundleData> updateBundleList = new List<BundleData>(); public List<BundleData> removeBundleList = new List<BundleData>(); public long updateBundleSize; }

    /// <summary>JSON with Unity's JsonUtility rules: public fields, exact names, no nulls (strings "", objects and lists empty).</summary>
    public static class Json
    {
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
        };

        public static string Write(object value)
        {
            Normalize(value);
            return JsonSerializer.Serialize(value, value.GetType(), Options);
        }

        /// <summary>
        /// A JSON array at the top level reads here into a list, while Unity's JsonUtility reads
        /// only an object at the top.
        /// </summary>
        public static T Read<T>(string text) => Normalize(JsonSerializer.Deserialize<T>(text, Options));

        public static T Read<T>(JsonNode node) => node == null ? default : Normalize(node.Deserialize<T>(Options));

        public static T Clone<T>(T value) => Read<T>(Write(value));

        /// <summary>Fills nulls the way JsonUtility does after reading.</summary>
        public static T Normalize<T>(T value)
        {
            if (value is IList list)
            {
                foreach (object item in list) if (item != null) Normalize(item);
                return value;
            }
            if (value is IDictionary dict)
            {
                foreach (object item in dict.Values) if (item != null) Normalize(item);
                return value;
            }
            if (value == null || value.GetType().Namespace != typeof(Json).Namespace) return value;
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object current = field.GetValue(value);
                if (current == null && field.FieldType == typeof(string)) field.SetValue(value, "");
                else if (current == null && field.FieldType.IsClass) field.SetValue(value, current = Activator.CreateInstance(field.FieldType));
                if (current != null && !(current is string)) Normalize(current);
            }
            return value;
        }
    }

    /// <summary>The form body as the scripts send it: k=v&amp;k=v, split on '&amp;' and the first '='. The first of a repeated key wins.</summary>
    public sealed class Form
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public IReadOnlyDictionary<string, string> Values => values;

        public string this[string key] => values.TryGetValue(key, out string v) ? v : null;

        public static Form Parse(string body, bool urlDecoded)
        {
            var form = new Form();
            foreach (string pair in (body ?? "").Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? "" : pair.Substring(eq + 1);
                if (urlDecoded)
                {
                    key = Uri.UnescapeDataString(key.Replace('+', ' '));
                    value = Uri.UnescapeDataString(value.Replace('+', ' '));
                }
                if (!form.values.ContainsKey(key)) form.values[key] = value;
            }
            return form;
        }
    }

    /// <summary>A web server reply: {"resultCode":n,"responseData":[{"type":..,"data":..}]}; data is a JSON text or a plain string.</summary>
    public sealed class Reply
    {
        public int Code;
        public readonly List<KeyValuePair<string, string>> Data = new List<KeyValuePair<string, string>>();

        public Reply(int code) { Code = code; }

        /// <summary>A string goes as it is; anything else (an object, or a list as a JSON array) as JSON.</summary>
        public Reply Add(string type, object payload)
        {
            Data.Add(new KeyValuePair<string, string>(type, payload as string ?? Json.Write(payload)));
            return this;
        }

        public string ToJson()
        {
            var result = new WebResult { resultCode = Code };
            foreach (var entry in Data) result.responseData.Add(new WebResponseData { type = entry.Key, data = entry.Value });
            return Json.Write(result);
        }
    }

    public class WebResponseData { public string type = ""; public string data = ""; }
    public class WebResult { public int resultCode; public List<WebResponseData> responseData = new List<WebResponseData>(); }

    /// <summary>
    /// Numbers of the scripts' enums (result codes, REWARD_TYPE, CLAN_*, CHATTING_PROTOCOL, ...), read from the scripts'
    /// own enum types, so the server answers with the numbers the client compares against.
    /// </summary>
    public static class Enums
    {
        static readonly Dictionary<string, Dictionary<string, int>> found = new Dictionary<string, Dictionary<string, int>>();

        static Dictionary<string, int> Map(string enumName)
        {
            lock (found)
            {
                if (found.TryGetValue(enumName, out var map)) return map;
                Type type = Assembly.Load("Assembly-CSharp").GetTypes().Single(t => t.IsEnum && t.Name == enumName);
                map = new Dictionary<string, int>();
                foreach (string name in Enum.GetNames(type)) map[name] = Convert.ToInt32(Enum.Parse(type, name));
                return found[enumName] = map;
            }
        }

        /// <summary>The number of a member (the member must exist).</summary>
        public static int Get(string enumName, string member) => Map(enumName)[member];

        /// <summary>The name of a number (e.g. REWARD_TYPE 1 gives "GEM"), or the number as text.</summary>
        public static string Name(string enumName, int value) =>
            Map(enumName).FirstOrDefault(p => p.Value == value).Key ?? value.ToString(CultureInfo.InvariantCulture);

        /// <summary>A name or a number in text to a number, -1 for neither (cube rank entries may hold either).</summary>
        public static int Parse(string enumName, string text) =>
            int.TryParse(text, out int n) ? n : Map(enumName).TryGetValue((text ?? "").Trim().ToUpperInvariant(), out int v) ? v : -1;

        // Shorthands used by the handlers, one per enum the scripts compare with.
        public static int Reward(string name) => Get("REWARD_TYPE", name);
        public static string RewardName(int value) => Name("REWARD_TYPE", value);
        public static int ClanState(string name) => Get("CLAN_SUBSCRIPTION_SATE", name);
        public static int Master => Get("CLAN_RANK", "MASTER");
        public static int Member => Map("CLAN_RANK").Where(p => p.Value != Master).Select(p => p.Value).DefaultIfEmpty(0).Min();
        public static int Chat(string name) => Get("CHATTING_PROTOCOL", name);
        public static int Result(string member) => Get("RESULT_CODE", member);
        public static int Web(string member) => Get("WEB_RESULT", member);
        public static int WebCode(string member) => Get("WEB_RESULTCODE", member);
        public static int Shop(string member) => Get("RESULT_TYPE", member);
    }
}
