// Stand-in for the game's servers: shelter rooms (build, upgrade, production, card production), residents, basecamp and buff lab.
using System;
using System.Linq;

namespace GameServer
{
    public sealed partial class GameServer
    {
        void RegisterShelter()
        {
            Route("/room/upgrade", "req_room_upgrade_start", RoomUpgradeStart);
            Route("/room/upgrade", "req_room_upgrade_end", RoomUpgradeEnd);
            Route("/room/produceResource", "req_produce_resource_start", q =>
            {
                UserRoomData room = q.Account?.Room(q["roomId"]);
                if (room == null || !IsResourceRoom(room)) return new Reply(Enums.Web("WRONG_REQUEST_DATA"));
                StartResourceTimer(room);
                return new Reply(Enums.Web("SUCCESS")).Add("UserRoomData", room);
            });
            Route("/room/produceResource", "req_produce_resource_end", CollectResource);
            Route("/room/produceCard", "req_produce_card_start", CardProduceStart);
            Route("/room/produceCard", "req_produce_card_end", CardProduceEnd);
            Route("/room/produceCard", "req_produce_card_cancel", q =>
            {
                UserRoomData room = q.Account?.Room(q["roomId"]);
                if (room == null || room.productName == "" || room.productName != q["cardId"]) return new Reply(Enums.Web("WRONG_REQUEST_DATA"));
                ClearProduct(room);
                return new Reply(Enums.Web("SUCCESS")).Add("UserRoomData", room);
            });
            Route("/room/buy", "req_user_buy_room_start", BuyRoomStart);
            Route("/room/buy", "req_user_buy_room_end", BuyRoomEnd);
            Route("/room/deployCharacter", "save_deployed_character_in_room", DeployCharacter);
            Route("/room/upgradeBasecamp", "req_upgrade_basecamp_start", BasecampStart);
            Route("/room/upgradeBasecamp", "req_upgrade_basecamp_end", BasecampEnd);
            Route("/room/upgradeBasecamp", "req_upgrade_basecamp_cancel", q =>
            {
                UserRoomData room = q.Account?.Room(q["roomId"]);
                if (room == null || room.productName == "" || room.productName != q["upgradeType"]) return new Reply(3);
                ClearProduct(room);
                return new Reply(1).Add("UserRoomData", room);
            });
            Route("/room/produceItem", "req_produce_item_start", BuffStart);
            Route("/room/produceItem", "req_produce_item_end", BuffEnd);
            Route("/room/produceItem", "req_produce_item_cancel", q =>
            {
                UserRoomData room = q.Account?.Room(q["roomId"]);
                if (room == null || room.productName == "" || room.productName != q["itemId"]) return new Reply(Enums.WebCode("REQ_PARAMETER_ERROR"));
                ClearProduct(room);
                return new Reply(Enums.WebCode("SUCCESS")).Add("UserRoomData", room);
            });
        }

        static bool IsResourceRoom(UserRoomData room) => room.id == "coinProduction" || room.id == "energyProduction";

        static void ClearProduct(UserRoomData room)
        {
            room.productName = "";
            room.productCnt = 0;
            room.productTimerData = new TimerData();
        }

        /// <summary>Production runs from startTime at valuse[0] a minute up to valuse[1]; endTime is when it is full.</summary>
        void StartResourceTimer(UserRoomData room)
        {
            RoomUpgradeCostData row = State.RoomRow(room);
            int rate = row != null && row.valuse.Count > 0 ? row.valuse[0] : 0;
            int cap = row != null && row.valuse.Count > 1 ? row.valuse[1] : 0;
            int minutes = rate > 0 ? Math.Max(0, (cap - room.productCnt + rate - 1) / rate) : 0;
            room.productTimerData = State.NewTimer(room.id, minutes * 60);
        }

        Reply CollectResource(Request q)
        {
            Account a = q.Account;
            UserRoomData room = a?.Room(q["roomId"]);
            if (room == null || !IsResourceRoom(room)) return new Reply(Enums.Web("WRONG_REQUEST_DATA"));
            RoomUpgradeCostData row = State.RoomRow(room);
            int produced = 0;
            if (row != null && row.valuse.Count > 1 && room.productTimerData.startTime != "")
            {
                int minutes = (int)(State.Now - ServerState.ParseTime(room.productTimerData.startTime)).TotalMinutes;
                produced = (int)Math.Min((long)room.productCnt + (long)Math.Max(0, minutes) * row.valuse[0], row.valuse[1]);
            }
            bool energy = room.id == "energyProduction";
            int max = State.StorageMax(a, energy ? "energyStorage" : "coinStorage");
            int before = energy ? a.Res.energy : a.Res.coin;
            int added = (int)Math.Max(0, Math.Min(produced, (long)max - before));
            if (energy) a.Res.energy += added; else a.Res.coin += added;
            room.productCnt = produced - added;
            StartResourceTimer(room);
            return new Reply(Enums.Web("SUCCESS"))
                .Add("UserRoomData", room)
                .Add("GetResourceData", Resource(energy ? "ENERGY" : "COIN", added, energy ? a.Res.energy : a.Res.coin));
        }

        Reply RoomUpgradeStart(Request q)
        {
            Account a = q.Account;
            UserRoomData room = a?.Room(q["roomId"]);
            if (room == null || room.upgradeTimerData.startTime != "") return new Reply(Enums.Web("WRONG_REQUEST_DATA"));
            RoomUpgradeCostData row = State.RoomRow(room);
            if (row == null || room.level >= State.RoomCosts[room.id].roomUpgradeCostDataList.Count) return new Reply(Enums.Web("PRODUCE_SLOT_FULL"));
            if (a.User.level < row.needUerLevel) return new Reply(Enums.Web("WRONG_REQUEST_DATA"));
            if (q["costType"] == "GEM")
            {
                if (a.Res.gem < row.gem) return new Reply(Enums.Web("SERVER_DATA_NOT_ENOUGH"));
                a.Res.gem -= row.gem;
                return FinishUpgrade(new Reply(Enums.Web("SUCCESS")).Add("UseResourceData", Resource("GEM", -row.gem, a.Res.gem)), a, room, row);
            }
            if (q["costType"] != "COIN") return new Reply(Enums.Web("WRONG_REQUEST_DATA"));
            if (a.Res.coin < row.coin) return new Reply(Enums.Web("SERVER_DATA_NOT_ENOUGH"));
            a.Res.coin -= row.coin;
            room.upgradeTimerData = State.NewTimer(room.id, row.time);
            return new Reply(Enums.Web("SUCCESS"))
                .Add("UseResourceData", Resource("COIN", -row.coin, a.Res.coin))
                .Add("UserRoomData", room);
        }

        /// <summary>Raises the room a level, gives the row's experience, and adds UserRoomData, UserChangeExpData and UserCurrentLevelData.</summary>
        Reply FinishUpgrade(Reply reply, Account a, UserRoomData room, RoomUpgradeCostData row)
        {
            room.level++;
            room.upgradeTimerData = new TimerData();
            State.AddExperience(a, row.experience);
            return reply.Add("UserRoomData", room)
                .Add("UserChangeExpData", Resource("EXP", row.experience, a.User.experience))
                .Add("UserCurrentLevelData", a.User);
        }

        /// <summary>Refusal of an end that came before its timer: RoomId and CostType tell the client to ask again (only when it is close).</summary>
        Reply NotYet(UserRoomData room, string costType)
        {
            var reply = new Reply(Enums.Web("WRONG_REQUEST_DATA"));
            if ((ServerState.ParseTime(room.upgradeTimerData.endTime) - State.Now).TotalSeconds <= 300)
                reply.Add("RoomId", room.id).Add("CostType", costType);
            return reply;
        }

        /// <summary>Pays the gems for a timer's remaining time; false when the player has too few.</summary>
        bool PayRemaining(Account a, TimerData timer, out int gems)
        {
            gems = ServerState.GemsForTime(ServerState.ParseTime(timer.endTime) - State.Now);
            if (a.Res.gem < gems) return false;
            a.Res.gem -= gems;
            return true;
        }

        Reply RoomUpgradeEnd(Request q)
        {
            Account a = q.Account;
            UserRoomData room = a?.Room(q["roomId"]);
            if (room == null || room.level < 1 || room.upgradeTimerData.startTime == "") return new Reply(Enums.Web("WRONG_REQUEST_DATA"));
            RoomUpgradeCostData row = State.RoomRow(room);
            var reply = new Reply(Enums.Web("SUCCESS"));
            if (q["costType"] == "GEM")
            {
                if (!PayRemaining(a, room.upgradeTimerData, out int gems)) return new Reply(Enums.Web("SERVER_DATA_NOT_ENOUGH"));
                reply.Add("UseResourceData", Resource("GEM", -gems, a.Res.gem));
            }
            else if (!State.TimerDone(room.upgradeTimerData)) return NotYet(room, q["costType"]);
            return FinishUpgrade(reply, a, room, row ?? new RoomUpgradeCostData());
        }

        Reply BuyRoomStart(Request q)
        {
            Account a = q.Account;
            if (a == null) return new Reply(Enums.Result("ClientError"));
            RoomDataInfo info = State.RoomTable.FirstOrDefault(r => r.id == q["roomId"]);
            if (info == null || a.Room(info.id) != null) return new Reply(Enums.Result("WrongRequest"));
            if (a.User.level < info.needUserLevel) return new Reply(Enums.Result("ClientError"));
            bool gem = q["costType"] == "GEM";
            if (!gem && q["costType"] != "COIN") return new Reply(Enums.Result("WrongRequest"));
            int price = gem ? info.needGem : info.needCoin;
            if ((gem ? a.Res.gem : a.Res.coin) < price) return new Reply(Enums.Result("NotEnoughGoods"));
            if (gem) a.Res.gem -= price; else a.Res.coin -= price;
            var room = new UserRoomData
            {
                id = info.id,
                level = 0,
                roomIndex = a.Rooms.Count == 0 ? 0 : a.Rooms.Max(r => r.roomIndex) + 1,
                // Gems pay the whole build: its timer is already over, and the client ends it at once.
                upgradeTimerData = State.NewTimer(info.id, gem ? 0 : info.buildTime),
            };
            a.Rooms.Add(room);
            return new Reply(Enums.Result("Succeed"))
                .Add("UseResourceData", Resource(gem ? "GEM" : "COIN", -price, gem ? a.Res.gem : a.Res.coin))
                .Add("UserRoomData", room);
        }

        Reply BuyRoomEnd(Request q)
        {
            Account a = q.Account;
            UserRoomData room = a?.Room(q["roomId"]);
            if (room == null || room.level != 0) return new Reply(Enums.Web("WRONG_REQUEST_DATA"));
            var reply = new Reply(Enums.Web("SUCCESS"));
            if (q["costType"] == "GEM")
            {
                if (!PayRemaining(a, room.upgradeTimerData, out int gems)) return new Reply(Enums.Web("SERVER_DATA_NOT_ENOUGH"));
                reply.Add("UseResourceData", Resource("GEM", -gems, a.Res.gem));
            }
            else if (!State.TimerDone(room.upgradeTimerData)) return NotYet(room, q["costType"]);
            room.level = 1;
            room.upgradeTimerData = new TimerData();
            if (IsResourceRoom(room)) StartResourceTimer(room);
            return reply.Add("UserRoomData", room);
        }

        Reply CardProduceStart(Request q)
        {
            Account a = q.Account;
            UserRoomData room = a?.Room(q["roomId"]);
            CardData card = State.CardTable.FirstOrDefault(c => c.id == q["cardId"]);
            if (room == null || room.level < 1 || card == null || a.Card(card.id) == null) return new Reply(Enums.Web("WRONG_REQUEST_DATA"));
            string kind = room.id == "buildingLab" ? "BUILDING" : room.id == "scienceLab" ? "SCIENCE_AND_TECHNOLOGY" : "UNIT";
            if (card.cardType != Enums.Get("CARD_TYPE", kind)) return new Reply(Enums.Web("WRONG_REQUEST_DATA"));
            if (room.productName != "") return new Reply(Enums.Web("PRODUCE_SLOT_FULL"));
            // The room's row holds (seconds, count) pairs, one pair per card rank.
            RoomUpgradeCostData row = State.RoomRow(room);
            int at = card.cardRankType * 2;
            int seconds = row != null && at < row.valuse.Count ? row.valuse[at] : 60;
            int count = row != null && at + 1 < row.valuse.Count ? row.valuse[at + 1] : 1;
            room.productName = card.id;
            room.productCnt = count;
            room.productTimerData = State.NewTimer(room.id, seconds);
            return new Reply(Enums.Web("SUCCESS")).Add("UserRoomData", room);
        }

        Reply CardProduceEnd(Request q)
        {
            Account a = q.Account;
            UserRoomData room = a?.Room(q["roomId"]);
            if (room == null || room.productName == "" || room.productName != q["cardId"]) return new Reply(Enums.Web("WRONG_REQUEST_DATA"));
            int gems = 0;
            if (q["costType"] == "GEM")
            {
                if (!PayRemaining(a, room.productTimerData, out gems)) return new Reply(Enums.Web("SERVER_DATA_NOT_ENOUGH"));
            }
            else if (!State.TimerDone(room.productTimerData)) return new Reply(Enums.Web("SERVER_DATA_NOT_ENOUGH"));
            UserCardData card = a.Card(room.productName);
            if (card == null) a.Cards.Add(card = new UserCardData { id = room.productName, level = 1 });
            card.cnt += room.productCnt;
            ClearProduct(room);
            return new Reply(Enums.Web("SUCCESS"))
                .Add("UserRoomData", room)
                .Add("UserCardData", card)
                .Add("UseResourceData", Resource("GEM", -gems, a.Res.gem));
        }

        /// <summary>Moves a resident (a card id) from one room's list to another; either side may be "".</summary>
        Reply DeployCharacter(Request q)
        {
            Account a = q.Account;
            if (a == null || q["cardId"] == "" || a.Card(q["cardId"]) == null) return new Reply(3);
            UserRoomData from = q["preRoomId"] == "" ? null : a.Room(q["preRoomId"]);
            UserRoomData to = q["roomId"] == "" ? null : a.Room(q["roomId"]);
            if ((q["preRoomId"] != "" && from == null) || (q["roomId"] != "" && to == null)) return new Reply(3);
            from?.roomCharacterList.Remove(q["cardId"]);
            if (to != null && !to.roomCharacterList.Contains(q["cardId"])) to.roomCharacterList.Add(q["cardId"]);
            return new Reply(1);
        }

        static readonly string[] BasecampTypes = { "ATTACK_POINT", "HEALTH_POINT", "CORE_PRODUCE" };

        static int BasecampLevel(UserBasecampData b, string type) =>
            type == "ATTACK_POINT" ? b.attackPointLevel : type == "HEALTH_POINT" ? b.healthPointLevel : b.coreProduceSpeedLevel;

        Reply BasecampStart(Request q)
        {
            Account a = q.Account;
            UserRoomData room = a?.Room(q["roomId"]);
            string type = q["upgradeType"];
            if (room == null || !BasecampTypes.Contains(type) || room.productName != "") return new Reply(3);
            int level = BasecampLevel(a.Basecamp, type);
            if (level >= State.BasecampLevels.Count - 1) return new Reply(6);
            if (level >= room.level) return new Reply(4);
            BasecampLevelData row = State.BasecampLevels[level];
            int price = type == "ATTACK_POINT" ? row.attackPointPrice : type == "HEALTH_POINT" ? row.healthPointPrice : row.coreProduceSpeedPrice;
            if (a.Res.coin < price) return new Reply(5);
            a.Res.coin -= price;
            room.productName = type;
            room.productCnt = 1;
            room.productTimerData = State.NewTimer(room.id, State.BasecampUpgradeSeconds);
            return new Reply(1).Add("UserRoomData", room).Add("UseResourceData", Resource("COIN", -price, a.Res.coin));
        }

        Reply BasecampEnd(Request q)
        {
            Account a = q.Account;
            UserRoomData room = a?.Room(q["roomId"]);
            string type = q["upgradeType"];
            if (room == null || room.productName == "" || room.productName != type || !BasecampTypes.Contains(type)) return new Reply(3);
            var reply = new Reply(1);
            if (q["costType"] == "GEM")
            {
                if (!PayRemaining(a, room.productTimerData, out int gems)) return new Reply(5);
                reply.Add("UseResourceData", Resource("GEM", -gems, a.Res.gem));
            }
            else if (!State.TimerDone(room.productTimerData)) return new Reply(4);
            if (type == "ATTACK_POINT") a.Basecamp.attackPointLevel++;
            else if (type == "HEALTH_POINT") a.Basecamp.healthPointLevel++;
            else a.Basecamp.coreProduceSpeedLevel++;
            ClearProduct(room);
            return reply.Add("UserRoomData", room).Add("UserBasecampData", a.Basecamp);
        }

        Reply BuffStart(Request q)
        {
            UserRoomData room = q.Account?.Room(q["roomId"]);
            if (room == null || room.level < 1 || q["itemId"] == "" || room.productName != "") return new Reply(Enums.WebCode("REQ_PARAMETER_ERROR"));
            // The lab's level row gives the production time in valuse[0] when it has one.
            RoomUpgradeCostData row = State.RoomRow(room);
            room.productName = q["itemId"];
            room.productCnt = 1;
            room.productTimerData = State.NewTimer(room.id, row != null && row.valuse.Count > 0 ? row.valuse[0] : State.BuffProduceSeconds);
            return new Reply(Enums.WebCode("SUCCESS")).Add("UserRoomData", room);
        }

        Reply BuffEnd(Request q)
        {
            Account a = q.Account;
            UserRoomData room = a?.Room(q["roomId"]);
            if (room == null || room.productName == "" || room.productName != q["itemId"]) return new Reply(Enums.WebCode("REQ_PARAMETER_ERROR"));
            int gems = 0;
            if (q["costType"] == "GEM")
            {
                if (!PayRemaining(a, room.productTimerData, out gems)) return new Reply(Enums.WebCode("SHORTAGE_BALANCE_ERROR"));
            }
            else if (!State.TimerDone(room.productTimerData)) return new Reply(Enums.WebCode("REQ_METHOD_ERROR"));
            UserBuffData buff = a.Buffs.FirstOrDefault(b => b.id == room.productName);
            if (buff == null) a.Buffs.Add(buff = new UserBuffData { id = room.productName });
            buff.cnt += room.productCnt;
            ClearProduct(room);
            return new Reply(Enums.WebCode("SUCCESS"))
                .Add("UserRoomData", room)
                .Add("UserBuffData", buff)
                .Add("UseResourceData", Resource("GEM", -gems, a.Res.gem));
        }
    }
}
