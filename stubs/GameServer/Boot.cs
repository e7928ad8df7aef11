// Stand-in for the game's servers: boot, account, login, time, push token, device transfer, notices, attendance and mail.
using System;
using System.Linq;

namespace GameServer
{
    public sealed partial class GameServer
    {
        void RegisterBoot()
        {
            Route("/check/server", "req_server_maintenance", q =>
                State.Maintenance == null ? new Reply(1) : new Reply(4).Add("MaintenanceNotice", State.Maintenance));
            Route("/check/appVersion", "req_check_app_version", q =>
                State.RequiredAppVersion != null && Older(q["appVersion"], State.RequiredAppVersion) ? new Reply(4) : new Reply(1));
            Route("/account/mapping", "req_mapping_userId", q =>
                State.Platforms.TryGetValue(q["platformId"], out string id) && State.Find(id) != null
                    ? new Reply(1).Add("UserId", id) : new Reply(4));
            Route("/account/userCreate", "req_user_create", UserCreate);
            Route("/account/userLogin", "req_user_login", UserLogin);
            Route("/intro/gameData", "req_default_game_data", q => q.Account == null ? new Reply(3) : new Reply(1)
                .Add("DailyingAttendanceEventData", State.Attendance)
                .Add("UserLevelExpData", State.Levels)
                .Add("CardUpgradeData", State.CardLevels.Values.ToList())
                .Add("RoomUpgradeData", State.RoomCosts.Values.ToList()));
            Route("/timer/manage", "req_current_time", q => new Reply(1).Add("CurrentTime", ServerState.Format(State.Now)));
            Route("/check/client", "req_client_ip_data", q => q.Account == null ? new Reply(3)
                : new Reply(1).Add("ClientIP", q.Account.ClientAddress ?? q.RemoteAddress));
            Route("/fcm/management", "update_user_fcm_token", q =>
            {
                if (q.Account == null || q["fcmTokenValue"] == "") return new Reply(3);
                q.Account.FcmToken = q["fcmTokenValue"];
                return new Reply(1);
            });
            Route("/account/userData", "req_user_data", q => q.Account == null ? new Reply(3) : new Reply(1).Add("UserData", q.Account.User));
            Route("/account/userManage", "req_change_user_device", ChangeDeviceCode);
            Route("/account/userManage", "apply_user_change_device", ApplyChangeDevice);
            Route("/account/userManage", "req_change_user_name", ChangeName);
            Route("/account/userTutorial", "req_save_tutorial_progress", q =>
            {
                if (q.Account == null || q["tutorialId"] == "") return new Reply(Enums.Result("INVALID_PARAMETER"));
                UserTutorialData t = q.Account.Tutorials.FirstOrDefault(x => x.tutorialId == q["tutorialId"]);
                if (t == null) q.Account.Tutorials.Add(t = new UserTutorialData { tutorialId = q["tutorialId"] });
                t.progressedValue = true;
                return new Reply(Enums.Result("RESULT_SUCCESS")).Add("UserTutorialData", t);
            });
            Route("/notice/notice", "req_noticelist_data", q => q.Account == null ? new Reply(3) : NoticeReply(q.Account, 1));
            Route("/notice/notice", "check_noticelist", q => q.Account == null ? new Reply(3)
                : q.Int("noticeVersion") == State.NoticeVersion ? new Reply(1) : NoticeReply(q.Account, 4));
            Route("/daily/reward", "req_reward_receive", DailyReward);
            Route("/daily/rewardList", "req_reward_list_data", q => q.Account == null ? new Reply(3)
                : new Reply(1).Add("DailyingAttendanceEventData", State.Attendance));
            Route("/daily/reward", "req_next_reward_time", q =>
            {
                if (q.Account == null) return new Reply(3);
                UserDailyingData next = q.Account.Daily.FirstOrDefault(d => !d.rewardCheck) ?? q.Account.Daily.FirstOrDefault();
                return new Reply(1).Add("RemainingTimeData", new RemainingTimeData { index = next?.index ?? 0, timeValue = q.Account.LastAttendance == State.Now.Date ? SecondsToMidnight() : 0 });
            });
            Route("/mail/mailbox", "check_add_mail", q => q.Account == null ? new Reply(3)
                : new Reply(1).Add("MailData", q.Account.Mail.Where(m => m.mailId > q.Int("mailId")).ToList()));
            Route("/mail/mailbox", "req_mail_reward_receive", MailReward);
        }

        static bool Older(string version, string required) =>
            Version.TryParse(version, out Version v) && Version.TryParse(required, out Version r) ? v < r : version != required;

        int SecondsToMidnight() => (int)(State.Now.Date.AddDays(1) - State.Now).TotalSeconds;

        Reply UserCreate(Request q)
        {
            UserDataInfo info = Json.Clone(State.NewPlayer);
            string id = State.NewId("user");
            info.userData = new UserData
            {
                id = id, level = 1, country = info.userData.country, lastConnectionTime = ServerState.Format(State.Now),
                clanRank = Enums.Member, clanState = Enums.ClanState("NONE"),
            };
            info.userAccountData = new UserAccountData { id = id, device = q["deviceModel"], os = q["osType"], osVersion = q["osVersion"], googleId = q["platformId"] };
            info.userSaveData = new UserSaveData();
            info.userTutorialDataList.Clear();
            info.clearStageDataList.Clear();
            info.userInventoryDataList.Clear();
            info.userDailyingDataList.ForEach(d => d.rewardCheck = false);
            Account a = State.FromInfo(info, Json.Clone(State.NewPlayerMail));
            State.Accounts[id] = a;
            State.MapPlatform(q["platformId"], id);
            return new Reply(1).Add("UserId", id);
        }

        Reply UserLogin(Request q)
        {
            Account a = q.Account;
            if (a == null) return new Reply(3);
            a.Info.device = q["deviceModel"];
            a.Info.os = q["osType"];
            a.Info.osVersion = q["osVersion"];
            if (q["platformId"] != "" && !State.Platforms.ContainsKey(q["platformId"])) State.MapPlatform(q["platformId"], a.Id);
            a.User.lastConnectionTime = ServerState.Format(State.Now);
            return new Reply(1)
                .Add("UserData", a.User)
                .Add("UserAccountData", a.Info)
                .Add("UserDailyingData", a.Daily)
                .Add("DailyingAttendanceEventData", State.Attendance)
                .Add("MailData", a.Mail)
                .Add("UserRoomData", a.Rooms)
                .Add("UserSaveData", a.Save)
                .Add("UserResourceData", a.Res)
                .Add("UserMissionData", a.Missions)
                .Add("UserCardData", a.Cards)
                .Add("CardDeckData", a.Decks)
                .Add("UserBasecampData", a.Basecamp)
                .Add("UserBuffData", a.Buffs)
                .Add("UserInventoryData", a.Inventory)
                .Add("ClearStageData", a.Clears)
                .Add("UserTutorialData", a.Tutorials);
        }

        /// <summary>Device transfer, sending side: a code for this account, shown to the player.</summary>
        Reply ChangeDeviceCode(Request q)
        {
            if (q.Account == null) return new Reply(Enums.Result("ClientError"));
            const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            q.Account.TransferCode = new string(Enumerable.Range(0, 8).Select(i => letters[State.Random.Next(letters.Length)]).ToArray());
            return new Reply(Enums.Result("Succeed")).Add("ChangeCode", q.Account.TransferCode);
        }

        /// <summary>Device transfer, receiving side: a right id and code move the account onto this sign-in id.</summary>
        Reply ApplyChangeDevice(Request q)
        {
            if (q["platformId"] == "" || q["changeCodeValue"] == "" || q["connectUserId"] == "") return new Reply(Enums.Result("ClientError"));
            Account a = State.Find(q["connectUserId"]);
            if (a == null || a.TransferCode == null || a.TransferCode != q["changeCodeValue"]) return new Reply(Enums.Result("WrongRequest"));
            if (State.Platforms.TryGetValue(q["platformId"], out string linked) && linked == a.Id) return new Reply(Enums.Result("AlreadyAccountLinked"));
            State.MapPlatform(q["platformId"], a.Id);
            a.Info.googleId = q["platformId"];
            a.TransferCode = null;
            return new Reply(Enums.Result("Succeed"));
        }

        Reply ChangeName(Request q)
        {
            string name = q["changeUserName"].Trim();
            if (q.Account == null || name.Length == 0 || name.Length > 20) return new Reply(Enums.Result("INVALID_PARAMETER"));
            if (State.Accounts.Values.Any(a => a != q.Account && string.Equals(a.User.name, name, StringComparison.OrdinalIgnoreCase)))
                return new Reply(Enums.Result("DUPLICATE_USER_NAME"));
            q.Account.User.name = name;
            foreach (Clan clan in State.Clans.Where(c => c.Members.Contains(q.Account.Id))) State.RefreshClan(clan);
            return new Reply(Enums.Result("RESULT_SUCCESS")).Add("UserData", q.Account.User);
        }

        Reply NoticeReply(Account a, int code)
        {
            a.Save.noticeVersion = State.NoticeVersion;
            return new Reply(code).Add("NoticeData", State.Notices).Add("UserSaveData", a.Save);
        }

        /// <summary>Today's attendance: the first unclaimed day (a new round after the last), once per server day.</summary>
        Reply DailyReward(Request q)
        {
            Account a = q.Account;
            if (a == null || a.Daily.Count == 0) return new Reply(3);
            if (a.LastAttendance == State.Now.Date)
                return new Reply(4).Add("RemainingTimeData", new RemainingTimeData { index = a.Daily.LastOrDefault(d => d.rewardCheck)?.index ?? 0, timeValue = SecondsToMidnight() });
            if (a.Daily.All(d => d.rewardCheck)) a.Daily.ForEach(d => d.rewardCheck = false);
            int day = a.Daily.FindIndex(d => !d.rewardCheck);
            a.Daily[day].rewardCheck = true;
            a.LastAttendance = State.Now.Date;
            var reply = new Reply(1).Add("RemainingTimeData", new RemainingTimeData { index = a.Daily[day].index, timeValue = SecondsToMidnight() });
            if (day < State.Attendance.Count)
            {
                DailyingAttendanceEventData reward = State.Attendance[day];
                object given = State.GiveReward(a, reward.rewardType, reward.rewardId, reward.rewardCnt, out string type);
                reply.Add(type, given);
            }
            return reply;
        }

        Reply MailReward(Request q)
        {
            Account a = q.Account;
            MailData mail = a?.Mail.FirstOrDefault(m => m.mailId == q.Int("mailId"));
            if (mail == null) return new Reply(3);
            if (Enums.RewardName(mail.rewardType) == "GEM" && (long)a.Res.gem + mail.rewardCnt > State.GemMax) return new Reply(4);
            a.Mail.Remove(mail);
            var reply = new Reply(1).Add("MailData", mail);
            if (mail.rewardCnt > 0)
            {
                object given = State.GiveReward(a, mail.rewardType, mail.rewardId, mail.rewardCnt, out string type);
                reply.Add(type, given);
            }
            return reply;
        }
    }
}
