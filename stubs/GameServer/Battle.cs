// Stand-in for the game's servers: stage energy cost, stage clear rewards, used battle buffs and missions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class GameServer
    {
        void RegisterBattle()
        {
            Route("/battle/stageCost", "req_consume_stage_cost", StageCost);
            Route("/battle/stageClear", "req_stage_clear_result", StageClear);
            Route("/inventory/itemManagement", "req_process_use_item", UseBuffs);
            Route("/mission/management", "req_reset_daily_mission", q =>
            {
                Account a = q.Account;
                if (a == null) return new Reply(3);
                if (a.DailyMissionReset == State.Now.Date) return new Reply(4);
                a.DailyMissionReset = State.Now.Date;
                var daily = new List<UserMissionData>();
                foreach (MissionDataInfo info in State.MissionTable.Where(m => m.missionType == Enums.Get("MISSION_TYPE", "DAILY_MISSION")))
                {
                    UserMissionData m = a.Mission(info.id);
                    m.cnt = 0;
                    m.receiveCnt = 0;
                    daily.Add(m);
                }
                return new Reply(1).Add("UserMissionData", daily).Add("DailyMissionResetDate", ServerState.Format(State.Now.Date.AddDays(1)));
            });
            Route("/mission/data", "req_current_mission_progress_all", q => q.Account == null ? new Reply(3) : new Reply(1).Add("UserMissionData", q.Account.Missions));
            Route("/mission/management", "req_save_mission_progress", q =>
            {
                if (q.Account == null || !(JsonNode.Parse(q["missionProgressData"])?["data"] is JsonArray list)) return new Reply(3);
                var changed = new List<UserMissionData>();
                foreach (MissionMessageData message in Json.Read<List<MissionMessageData>>(list))
                {
                    if (message.missionId == "") continue;
                    UserMissionData m = q.Account.Mission(message.missionId);
                    m.cnt += message.changeValue;
                    if (!changed.Contains(m)) changed.Add(m);
                }
                return new Reply(1).Add("UserMissionData", changed);
            });
            Route("/mission/management", "req_receive_mission_reward", MissionReward);
        }

        StageData FindStage(int chapterId, int stageId) =>
            State.Chapters.SelectMany(c => c.stageDataList).FirstOrDefault(s => s.chapterId == chapterId && s.stageId == stageId);

        /// <summary>The energy a stage costs: the deck's cards' energy at their levels (as DeckManager sums it).</summary>
        Reply StageCost(Request q)
        {
            Account a = q.Account;
            if (a == null || FindStage(q.Int("chapterId"), q.Int("stageId")) == null) return new Reply(3);
            int deck = q.Int("selectCardDeck"); // 1-based, as DeckManager and BattleUIMaster read it
            if (deck < 1 || deck > a.Decks.Count) return new Reply(3);
            int energy = 0;
            foreach (string id in a.Decks[deck - 1].cards.Distinct())
            {
                UserCardData owned = a.Card(id);
                CardUpgradeCost cost = owned == null ? null : State.CardCost(State.CardTable.FirstOrDefault(c => c.id == id), owned.level - 1);
                energy += cost?.energy ?? 0;
            }
            if (a.Res.energy < energy) return new Reply(4);
            a.Res.energy -= energy;
            a.User.selectCardDeck = deck;
            return new Reply(1).Add("UseResourceData", Resource("ENERGY", -energy, a.Res.energy));
        }

        /// <summary>A won stage: its best stars, its coins and experience, and a chapter cube the first time it gets three stars.</summary>
        Reply StageClear(Request q)
        {
            Account a = q.Account;
            StageData stage = FindStage(q.Int("chapterId"), q.Int("stageId"));
            if (a == null || stage == null) return new Reply(3);
            int difficulty = Math.Max(1, q.Int("difficultyValue"));
            int stars = Math.Clamp(q.Int("acquiredStar"), 0, 3);
            ClearStageData clear = a.Clears.FirstOrDefault(c => c.chapterNumber == stage.chapterId && c.stageNumber == stage.stageId && c.difficulty == difficulty);
            int before = clear?.acquiredStar ?? -1;
            if (clear == null) a.Clears.Add(clear = new ClearStageData { chapterNumber = stage.chapterId, stageNumber = stage.stageId, difficulty = difficulty });
            clear.acquiredStar = Math.Max(clear.acquiredStar, stars);
            int max = State.StorageMax(a, "coinStorage");
            int coins = (int)Math.Max(0, Math.Min(stage.getCoin, (long)max - a.Res.coin));
            a.Res.coin += coins;
            State.AddExperience(a, stage.getExp);
            var reply = new Reply(1)
                .Add("ClearStageData", clear)
                .Add("GetResourceData", Resource("COIN", coins, a.Res.coin))
                .Add("UserChangeExpData", Resource("EXP", stage.getExp, a.User.experience))
                .Add("UserCurrentLevelData", a.User);
            if (stars == 3 && before < 3)
            {
                string cubeId = "CUBE_" + stage.chapterId;
                State.GiveReward(a, Enums.Reward("CUBE"), cubeId, 1, out _);
                reply.Add("UserInventoryData", a.Inventory).Add("GetCubeId", cubeId);
            }
            return reply;
        }

        /// <summary>Buffs used in battle: taken from the player's stock, the rest paid with gems (BuffGemPrice each).</summary>
        Reply UseBuffs(Request q)
        {
            Account a = q.Account;
            if (a == null || !(JsonNode.Parse(q["useBuffItemData"])?["data"] is JsonArray list)) return new Reply(3);
            var changed = new List<UserBuffData>();
            int gems = 0;
            foreach (UserBuffData used in Json.Read<List<UserBuffData>>(list))
            {
                UserBuffData stock = a.Buffs.FirstOrDefault(b => b.id == used.id);
                if (stock == null) a.Buffs.Add(stock = new UserBuffData { id = used.id });
                int fromStock = Math.Min(stock.cnt, Math.Max(0, used.cnt));
                stock.cnt -= fromStock;
                gems += (used.cnt - fromStock) * State.BuffGemPrice;
                changed.Add(stock);
            }
            a.Res.gem = Math.Max(0, a.Res.gem - gems);
            return new Reply(1).Add("UserBuffData", changed).Add("UseResourceData", Resource("GEM", -gems, a.Res.gem));
        }

        Reply MissionReward(Request q)
        {
            Account a = q.Account;
            MissionDataInfo info = State.MissionTable.FirstOrDefault(m => m.id == q["missionId"]);
            if (a == null || info == null) return new Reply(3);
            UserMissionData m = a.Mission(info.id);
            if (m.receiveCnt >= info.missionDataList.Count) return new Reply(4);
            MissionData step = info.missionDataList[m.receiveCnt];
            if (m.cnt < step.goalCnt) return new Reply(4);
            if (Enums.RewardName(step.rewardType) == "GEM" && (long)a.Res.gem + step.rewardCnt > State.GemMax) return new Reply(5);
            m.receiveCnt++;
            var reply = new Reply(1).Add("UserMissionData", m);
            object given = State.GiveReward(a, step.rewardType, step.rewardId, step.rewardCnt, out string type);
            return reply.Add(type, given);
        }
    }
}
