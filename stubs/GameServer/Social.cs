// Stand-in for the game's servers: clans (search, info, apply, cancel, leave, create, manage, delete), clan chat history, friends and ranking.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed partial class GameServer
    {
        static int R(string member) => Enums.Result(member);

        void RegisterSocial()
        {
            Route("/clan/data", "req_clan_search", q =>
            {
                if (q.Account == null) return new Reply(3);
                string text = q["searchValue"].Trim();
                return new Reply(1).Add("ClanData", State.Clans.Where(c => text == "" || c.Data.clanId == text
                    || c.Data.clanName.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).Select(c => c.Data).ToList());
            });
            Route("/clan/data", "get_clan_data", q =>
            {
                Clan clan = State.FindClan(q["clanId"]);
                if (q.Account == null || clan == null) return new Reply(3);
                return new Reply(1).Add("ClanData", clan.Data).Add("UserData", Users(clan.Members));
            });
            Route("/clan/data", "get_join_waitlist", q =>
            {
                Clan clan = State.FindClan(q["clanId"]);
                if (q.Account == null || clan == null || clan.Data.masterId != q.Account.Id) return new Reply(3);
                return new Reply(1).Add("UserData", Users(clan.Applicants));
            });
            Route("/clan/create", "req_clan_create", ClanCreate);
            Route("/clan/join", "req_clan_join", ClanJoin);
            Route("/clan/join", "req_clan_join_cancel", q =>
            {
                Account a = q.Account;
                Clan clan = State.FindClan(q["clanId"]);
                if (a == null || clan == null || !clan.Applicants.Remove(a.Id)) return new Reply(R("ERROR_SERVER_REQUEST"));
                State.ClearClan(a);
                return new Reply(R("OK")).Add("UserData", a.User);
            });
            Route("/clan/level", "req_clan_level", ClanLeave);
            Route("/clan/leave", "req_clan_leave", ClanLeave);
            Route("/clan/manage", "req_clan_eject", q => ManageMember(q, clan => clan.Members, (clan, target) =>
            {
                clan.Members.Remove(target.Id);
                State.ClearClan(target);
            }));
            Route("/clan/manage", "req_clan_join_auth", q => ManageMember(q, clan => clan.Applicants, (clan, target) =>
            {
                clan.Applicants.Remove(target.Id);
                clan.Members.Add(target.Id);
                target.User.clanState = Enums.ClanState("JOIN");
                target.User.clanRank = Enums.Member;
            }, full: true));
            Route("/clan/manage", "req_clan_join_reject", q => ManageMember(q, clan => clan.Applicants, (clan, target) =>
            {
                clan.Applicants.Remove(target.Id);
                State.ClearClan(target);
            }));
            Route("/clan/manage", "modify_clan_description", q =>
            {
                Clan clan = MasteredClan(q);
                string text = q["clanDescription"];
                if (clan == null || text.Length == 0 || text.Length > 150) return new Reply(R("ERROR_SERVER_REQUEST"));
                clan.Data.clanDescription = text;
                return new Reply(R("OK")).Add("ClanData", clan.Data);
            });
            Route("/clan/chatting", "req_clan_chatting_data", q =>
            {
                Clan clan = State.FindClan(q["clanId"]);
                if (q.Account == null || clan == null || !clan.Members.Contains(q.Account.Id)) return new Reply(3);
                return new Reply(1).Add("ChatData", clan.Chat);
            });

            Route("/friend/data", "req_friend_data", q => q.Account == null ? new Reply(3) : new Reply(1)
                .Add("FriendData", Users(q.Account.Friends))
                .Add("FriendResponseData", Users(q.Account.ReceivedRequests))
                .Add("FriendRequestData", Users(q.Account.SentRequests)));
            Route("/friend/data", "req_user_search", q =>
            {
                if (q.Account == null || q["searchValue"] == "") return new Reply(3);
                string text = q["searchValue"];
                return new Reply(1).Add("UserData", State.Accounts.Values.Where(a => a != q.Account && (q["searchType"] == "NAME"
                    ? a.User.name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0 : a.Id == text)).Select(a => a.User).ToList());
            });
            Route("/friend/manage", "req_add_friend", AddFriend);
            Route("/friend/manage", "req_add_friend_auth", AcceptFriend);
            Route("/friend/manage", "req_add_friend_reject", q =>
            {
                Account a = q.Account, target = State.Find(q["targetUserId"]);
                if (a == null || target == null || !a.ReceivedRequests.Remove(target.Id)) return new Reply(3);
                target.SentRequests.Remove(a.Id);
                return new Reply(1).Add("UserData", target.User);
            });
            Route("/friend/manage", "req_add_friend_all_reject", q =>
            {
                Account a = q.Account;
                if (a == null) return new Reply(3);
                foreach (string id in a.ReceivedRequests) State.Find(id)?.SentRequests.Remove(a.Id);
                a.ReceivedRequests.Clear();
                return new Reply(1);
            });
            Route("/friend/manage", "req_delete_friend", q =>
            {
                Account a = q.Account, target = State.Find(q["targetUserId"]);
                if (a == null) return new Reply(3);
                if (target == null || !a.Friends.Remove(target.Id))
                    return new Reply(4).Add("UserData", target?.User ?? new UserData { id = q["targetUserId"] });
                target.Friends.Remove(a.Id);
                PushTo(target, "Friend Delete", "UserId", a.Id);
                return new Reply(1).Add("UserData", target.User);
            });

            Route("/ranking/data", "req_ranking_data", Ranking);
        }

        List<UserData> Users(IEnumerable<string> ids) => ids.Select(State.Find).Where(a => a != null).Select(a => a.User).ToList();

        /// <summary>Records a push message for the player: Data["cmd"] and Data["responseData"] as FcmManager reads them (tests may deliver it).</summary>
        void PushTo(Account to, string cmd, string type, string data)
        {
            var entry = new List<WebResponseData> { new WebResponseData { type = type, data = data } };
            State.Pushes.Add(new Push { ToUserId = to.Id, Cmd = cmd, ResponseData = Json.Write(entry) });
        }

        Clan MasteredClan(Request q)
        {
            Clan clan = State.FindClan(q["clanId"]);
            return q.Account != null && clan != null && clan.Data.masterId == q.Account.Id ? clan : null;
        }

        /// <summary>A master's action on a member or applicant: answers the target's UserData.</summary>
        Reply ManageMember(Request q, Func<Clan, List<string>> listOf, Action<Clan, Account> act, bool full = false)
        {
            Clan clan = MasteredClan(q);
            Account target = State.Find(q["targetUserId"]);
            if (clan == null || target == null || target == q.Account || !listOf(clan).Contains(target.Id)) return new Reply(R("ERROR_SERVER_REQUEST"));
            if (full && clan.Members.Count >= clan.Data.memberMaxCnt) return new Reply(R("ERROR_MAX1"));
            act(clan, target);
            State.RefreshClan(clan);
            return new Reply(R("OK")).Add("UserData", target.User);
        }

        int PenaltyLeft(Account a) =>
            a.ClanLeftAt == null ? 0 : Math.Max(0, (int)(a.ClanLeftAt.Value.AddSeconds(State.ClanRejoinWaitSeconds) - State.Now).TotalSeconds);

        Reply ClanCreate(Request q)
        {
            Account a = q.Account;
            string name = q["clanName"].Trim();
            if (a == null || name == "" || a.User.clanState != Enums.ClanState("NONE")) return new Reply(6);
            int wait = PenaltyLeft(a);
            if (wait > 0) return new Reply(10).Add("RemainingTimeData", new RemainingTimeData { timeValue = wait });
            if (State.Clans.Any(c => string.Equals(c.Data.clanName, name, StringComparison.OrdinalIgnoreCase))) return new Reply(5);
            string type = State.ClanCreateCostType;
            int have = type == "GEM" ? a.Res.gem : type == "ENERGY" ? a.Res.energy : a.Res.coin;
            if (have < State.ClanCreateCost) return new Reply(4).Add("RewardResourceData", Resource(type, -State.ClanCreateCost, have));
            have -= State.ClanCreateCost;
            if (type == "GEM") a.Res.gem = have; else if (type == "ENERGY") a.Res.energy = have; else a.Res.coin = have;
            var clan = new Clan
            {
                Data = new ClanData
                {
                    clanId = State.NewId("clan"), clanName = name, masterId = a.Id, memberMaxCnt = State.ClanMemberMax,
                    clanIconName = q["clanMark"] == "" ? "mark_1" : q["clanMark"], clanDescription = q["clanDescription"],
                    weekRanking = State.Clans.Count + 1,
                },
            };
            clan.Members.Add(a.Id);
            State.Clans.Add(clan);
            a.User.clanRank = Enums.Master;
            a.User.clanState = Enums.ClanState("JOIN");
            State.RefreshClan(clan);
            return new Reply(1).Add("ClanData", clan.Data).Add("RewardResourceData", Resource(type, -State.ClanCreateCost, have));
        }

        Reply ClanJoin(Request q)
        {
            Account a = q.Account;
            Clan clan = State.FindClan(q["clanId"]);
            if (a == null || clan == null || a.User.clanState != Enums.ClanState("NONE")) return new Reply(R("ERROR_SERVER_REQUEST"));
            int wait = PenaltyLeft(a);
            if (wait > 0) return new Reply(R("ERROR_SECESSION")).Add("RemainingTimeData", new RemainingTimeData { timeValue = wait });
            if (clan.Members.Count >= clan.Data.memberMaxCnt) return new Reply(R("ERROR_MAX1"));
            clan.Applicants.Add(a.Id);
            a.User.clanRank = Enums.Member;
            a.User.clanState = Enums.ClanState("SUBSCRIPTION");
            State.RefreshClan(clan);
            return new Reply(R("OK")).Add("UserData", a.User);
        }

        /// <summary>A member leaves; a leaving master hands the clan to the next member, and the last one deletes it.</summary>
        Reply ClanLeave(Request q)
        {
            Account a = q.Account;
            Clan clan = State.FindClan(q["clanId"]);
            if (a == null || clan == null || !clan.Members.Remove(a.Id)) return new Reply(R("ERROR_SERVER_REQUEST"));
            State.ClearClan(a);
            a.ClanLeftAt = State.Now;
            if (clan.Members.Count == 0)
            {
                foreach (string id in clan.Applicants) { Account x = State.Find(id); if (x != null) State.ClearClan(x); }
                State.Clans.Remove(clan);
            }
            else
            {
                if (clan.Data.masterId == a.Id)
                {
                    clan.Data.masterId = clan.Members[0];
                    State.Find(clan.Members[0]).User.clanRank = Enums.Master;
                }
                State.RefreshClan(clan);
            }
            return new Reply(R("OK")).Add("UserData", a.User);
        }

        Reply AddFriend(Request q)
        {
            Account a = q.Account, target = State.Find(q["targetUserId"]);
            if (a == null || target == null || target == a) return new Reply(3);
            if (a.SentRequests.Contains(target.Id)) return new Reply(4);
            if (a.Friends.Contains(target.Id) || a.Friends.Count >= State.FriendMax || target.Friends.Count >= State.FriendMax) return new Reply(5);
            a.SentRequests.Add(target.Id);
            if (!target.ReceivedRequests.Contains(a.Id)) target.ReceivedRequests.Add(a.Id);
            return new Reply(1).Add("UserData", target.User);
        }

        Reply AcceptFriend(Request q)
        {
            Account a = q.Account, target = State.Find(q["targetUserId"]);
            if (a == null || target == null) return new Reply(3);
            bool requested = a.ReceivedRequests.Remove(target.Id);
            target.SentRequests.Remove(a.Id);
            if (a.Friends.Contains(target.Id)) return new Reply(6).Add("UserData", target.User);
            if (!requested) return new Reply(4).Add("UserData", target.User);
            if (a.Friends.Count >= State.FriendMax || target.Friends.Count >= State.FriendMax) return new Reply(5).Add("UserData", target.User);
            a.Friends.Add(target.Id);
            target.Friends.Add(a.Id);
            PushTo(target, "Friend Add Auth", "UserData", Json.Write(a.User));
            return new Reply(1).Add("UserData", target.User);
        }

        /// <summary>Players by ranking point (0-based ranks: the row index the client's ranking panel takes), clans by clan point.</summary>
        Reply Ranking(Request q)
        {
            Account me = q.Account;
            if (me == null) return new Reply(3);
            List<Account> all = State.Accounts.Values.OrderByDescending(a => a.User.rankingPoint).ThenBy(a => a.Id, StringComparer.Ordinal).ToList();
            for (int i = 0; i < all.Count; i++) all[i].User.rankingAll = i;
            foreach (var country in all.GroupBy(a => a.User.country))
            {
                int i = 0;
                foreach (Account a in country) a.User.rankingLocal = i++;
            }
            List<Clan> clans = State.Clans.OrderByDescending(c => c.Data.clanPoint).ToList();
            for (int i = 0; i < clans.Count; i++) clans[i].Data.weekRanking = i + 1;
            var reply = new Reply(1)
                .Add("UserGlobalRankingList", all.Take(State.RankingSize).Select(a => a.User).ToList())
                .Add("UserLocalRankingList", all.Where(a => a.User.country == me.User.country).Take(State.RankingSize).Select(a => a.User).ToList())
                .Add("ClanGlobalRankingList", clans.Take(State.RankingSize).Select(c => c.Data).ToList())
                .Add("UserRankingData", me.User);
            Clan mine = State.FindClan(me.User.clanId);
            if (mine != null && mine.Members.Contains(me.Id)) reply.Add("ClanRankingData", mine.Data);
            return reply;
        }
    }
}
