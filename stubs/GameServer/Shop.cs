// Stand-in for the game's servers: shop, cubes, gem packs (store receipts), rewarded ads, inventory, decks, card upgrades and the PvP cube.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class GameServer
    {
        void RegisterShop()
        {
            Route("/shop/data", "req_shop_data", q => q.Account == null ? new Reply(Enums.Shop("REQUEST_ERROR")) : new Reply(Enums.Shop("SUCCESS"))
                .Add("ShopCoinData", State.ShopCoins)
                .Add("ShopEnergyData", State.ShopEnergies)
                .Add("ShopGemData", State.ShopGems)
                .Add("ShopCubeData", State.Cubes)
                .Add("MyCardPaymentData", "[]")
                .Add("AdResetTimerData", q.Account.AdTimers));
            Route("/shop/itemBuy", "req_buy_shop_item", ShopBuy);
            Route("/payment/iapGoogle", "check_purchase_google", q => Purchase(q, false));
            Route("/payment/iapApple", "check_purchase_apple", q => Purchase(q, true));
            Route("/advertisement/reward", "req_process_ad_reward", AdReward);
            Route("/inventory/management", "req_inventory_use_item_result", UseInventoryItem);
            Route("/card/upgrade", "req_card_upgrade", CardUpgrade);
            Route("/account/userData", "save_user_card_deck", q =>
            {
                if (q.Account == null) return new Reply(3);
                JsonArray decks = JsonNode.Parse(q["cardDeckData"])?["data"] as JsonArray;
                if (decks == null) return new Reply(3);
                q.Account.Decks = Json.Read<List<CardDeckData>>(decks);
                return new Reply(1);
            });
            Route("/battle/pvpCube", "req_open_pvp_cube", q =>
            {
                Account a = q.Account;
                if (a == null) return new Reply(3);
                if (a.Save.cardKeyCnt < State.PvpCubeKeys) return new Reply(4);
                a.Save.cardKeyCnt -= State.PvpCubeKeys;
                return CubeReply(new Reply(1).Add("UserSaveData", a.Save), a, State.CheapestCube());
            });
        }

        /// <summary>Opens a cube and adds CubeOpenResultDataList, UserCardDataList (all the player's cards) and UserNewCardDataList.</summary>
        Reply CubeReply(Reply reply, Account a, CubeData cube)
        {
            var opened = new List<CardData>();
            var newCards = new List<UserCardData>();
            State.OpenCube(a, cube, opened, newCards);
            return reply.Add("CubeOpenResultDataList", opened)
                .Add("UserCardDataList", State.CardsInTableOrder(a))
                .Add("UserNewCardDataList", newCards);
        }

        /// <summary>A share of a storage cap, as the shop panels compute it (no storage room, no cap, nothing). A pack costs what its
        /// panel shows: price + addToPrice × the storage room's level.</summary>
        static int Percent(int max, int percent) => max == int.MaxValue ? 0 : (int)((long)max * percent / 100);

        RewardResourceData Resource(string type, int change, int current) =>
            new RewardResourceData { resourceType = type, changeAmount = change, currentAmount = current };

        Reply ShopBuy(Request q)
        {
            Account a = q.Account;
            if (a == null) return new Reply(Enums.Shop("REQUEST_ERROR"));
            int price;
            RewardResourceData gained = null;
            CubeData cube = null;
            switch (q["itemType"])
            {
                case "COIN":
                {
                    ShopCoinData item = State.ShopCoins.FirstOrDefault(c => c.coinId == q["itemId"]);
                    if (item == null) return new Reply(Enums.Shop("REQUEST_ERROR"));
                    int max = State.StorageMax(a, "coinStorage");
                    int amount = Percent(max, item.percent);
                    if ((long)a.Res.coin + amount > max) return new Reply(Enums.Shop("REQUEST_ERROR"));
                    price = item.price + item.addToPrice * (a.Room("coinStorage")?.level ?? 0);
                    if (a.Res.gem < price) return new Reply(Enums.Shop("INSUFFICIENT_GEM"));
                    a.Res.coin += amount;
                    gained = Resource("COIN", amount, a.Res.coin);
                    break;
                }
                case "ENERGY":
                {
                    ShopEnergyData item = State.ShopEnergies.FirstOrDefault(c => c.energyId == q["itemId"]);
                    if (item == null) return new Reply(Enums.Shop("REQUEST_ERROR"));
                    int max = State.StorageMax(a, "energyStorage");
                    int amount = Percent(max, item.percent);
                    if ((long)a.Res.energy + amount > max) return new Reply(Enums.Shop("REQUEST_ERROR"));
                    price = item.price + item.addToPrice * (a.Room("energyStorage")?.level ?? 0);
                    if (a.Res.gem < price) return new Reply(Enums.Shop("INSUFFICIENT_GEM"));
                    a.Res.energy += amount;
                    gained = Resource("ENERGY", amount, a.Res.energy);
                    break;
                }
                case "CUBE":
                    cube = State.Cubes.FirstOrDefault(c => c.cubeId == q["itemId"]);
                    if (cube == null) return new Reply(Enums.Shop("REQUEST_ERROR"));
                    price = cube.price;
                    if (a.Res.gem < price) return new Reply(Enums.Shop("INSUFFICIENT_GEM"));
                    break;
                default:
                    return new Reply(Enums.Shop("REQUEST_ERROR"));
            }
            a.Res.gem -= price;
            var reply = new Reply(Enums.Shop("SUCCESS")).Add("UseResourceData", Resource("GEM", -price, a.Res.gem));
            return gained != null ? reply.Add("GetResourceData", gained) : CubeReply(reply, a, cube);
        }

        /// <summary>
        /// Checks a store receipt: the store must have issued its transaction, its product must be a gem pack and its
        /// transaction id unused. A used id answers 6 (confirm without gems); any other refusal answers 4 with the transaction id.
        /// </summary>
        Reply Purchase(Request q, bool apple)
        {
            Account a = q.Account;
            string transactionId = q["transactionId"];
            if (a == null) return new Reply(3);
            if (transactionId == "" || (apple ? q["receiptData"] : q["purchaseToken"]) == "" || !State.StoreIssued(transactionId)) return new Reply(4).Add("PurchaseData", transactionId);
            if (State.UsedTransactions.Contains(transactionId)) return new Reply(6).Add("PurchaseData", transactionId);
            ShopGemData pack = State.ShopGems.FirstOrDefault(g => StoreProductId(g.gemId) == q["productId"]);
            if (pack == null) return new Reply(4).Add("PurchaseData", transactionId);
            State.UsedTransactions.Add(transactionId);
            a.Res.gem += pack.cnt;
            a.Save.firstPurchase = true;
            return new Reply(1)
                .Add("PurchaseData", transactionId)
                .Add("GetResourceData", Resource("GEM", pack.cnt, a.Res.gem))
                .Add("UserSaveData", a.Save);
        }

        /// <summary>The id the store sells a gem pack under: "gemPack01" is registered as "gem_pack01".</summary>
        static string StoreProductId(string gemId) => System.Text.RegularExpressions.Regex.Replace(gemId, "([A-Z][a-z]+)", "_$&").ToLower();

        /// <summary>A finished rewarded ad: a cube, or coins, energy or gems; cube and energy ads then wait out their reset timer.</summary>
        Reply AdReward(Request q)
        {
            Account a = q.Account;
            if (a == null) return new Reply(3);
            string kind = q["rewardType"];
            string timerId = kind == "CUBE" ? "adResetTimer_Cube" : kind == "ENERGY" ? "adResetTimer_Energy" : null;
            TimerData timer = a.AdTimers.FirstOrDefault(t => t.timerId == timerId);
            if (timer != null && !State.TimerDone(timer)) return new Reply(4);
            var reply = new Reply(1);
            switch (kind)
            {
                case "CUBE":
                    CubeReply(reply, a, State.CheapestCube());
                    break;
                case "ENERGY":
                case "COIN":
                {
                    bool energy = kind == "ENERGY";
                    int max = State.StorageMax(a, energy ? "energyStorage" : "coinStorage");
                    int percent = energy ? State.ShopEnergies.Select(e => e.percent).Where(p => p == 25).DefaultIfEmpty(25).First() : 25;
                    int amount = Percent(max, percent);
                    int current = energy ? a.Res.energy : a.Res.coin;
                    current = (int)Math.Min((long)current + amount, Math.Max(max, current));
                    amount = current - (energy ? a.Res.energy : a.Res.coin);
                    if (energy) a.Res.energy = current; else a.Res.coin = current;
                    reply.Add("GetResourceData", Resource(kind, amount, current));
                    break;
                }
                case "GEM":
                    a.Res.gem += State.AdGemReward;
                    reply.Add("GetResourceData", Resource("GEM", State.AdGemReward, a.Res.gem));
                    break;
                default:
                    return new Reply(3);
            }
            if (timerId != null)
            {
                a.AdTimers.RemoveAll(t => t.timerId == timerId);
                a.AdTimers.Add(timer = State.NewTimer(timerId, State.AdResetSeconds));
                reply.Add("AdResetTimerData", timer);
            }
            return reply;
        }

        /// <summary>Uses one inventory item: coins or energy (up to the storage cap) or a cube.</summary>
        Reply UseInventoryItem(Request q)
        {
            Account a = q.Account;
            if (a == null) return new Reply(3);
            int type = Enums.Parse("REWARD_TYPE", q["itemType"]);
            UserInventoryData item = a.Inventory.FirstOrDefault(i => i.id == q["itemId"] && i.rewardType == type && i.rewardCnt == q.Int("itemAmount") && i.cnt > 0);
            if (item == null) return new Reply(3);
            item.cnt--;
            if (item.cnt <= 0) a.Inventory.Remove(item);
            var reply = new Reply(1).Add("UserInventoryData", item);
            switch (q["itemType"])
            {
                case "COIN":
                case "ENERGY":
                {
                    bool energy = q["itemType"] == "ENERGY";
                    int max = State.StorageMax(a, energy ? "energyStorage" : "coinStorage");
                    int before = energy ? a.Res.energy : a.Res.coin;
                    int current = (int)Math.Min((long)before + item.rewardCnt, Math.Max(max, before));
                    if (energy) a.Res.energy = current; else a.Res.coin = current;
                    return reply.Add("GetResourceData", Resource(q["itemType"], current - before, current));
                }
                case "CUBE":
                    return CubeReply(reply, a, State.Cubes.FirstOrDefault(c => c.cubeId == item.id) ?? State.CheapestCube());
                default:
                    return reply;
            }
        }

        /// <summary>A card level-up: copies and coins from the rank's cost row at the card's level.</summary>
        Reply CardUpgrade(Request q)
        {
            Account a = q.Account;
            CardData card = State.CardTable.FirstOrDefault(c => c.id == q["cardId"]);
            UserCardData owned = a?.Card(q["cardId"]);
            if (owned == null || card == null || !State.CardLevels.TryGetValue(card.cardRankType, out CardLevelInfo levels)) return new Reply(3);
            if (owned.level >= levels.cardUpgradeCostList.Count - 1) return new Reply(6);
            CardUpgradeCost cost = levels.cardUpgradeCostList[owned.level];
            if (owned.cnt < cost.cardCnt) return new Reply(5);
            if (a.Res.coin < cost.coin) return new Reply(4);
            a.Res.coin -= cost.coin;
            owned.cnt -= cost.cardCnt;
            owned.level++;
            State.AddExperience(a, cost.experience);
            return new Reply(1)
                .Add("UseResourceData", Resource("COIN", -cost.coin, a.Res.coin))
                .Add("UserCardData", owned)
                .Add("UserChangeExpData", Resource("EXP", cost.experience, a.User.experience))
                .Add("UserCurrentLevelData", a.User);
        }
    }
}
