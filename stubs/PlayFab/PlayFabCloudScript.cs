// Stand-in for the title's PlayFab cloud scripts (the game's server logic, not rebuilt): RunCloudScript
// answers each function the game calls (Enums.CloudCodeFunctionNames) in the shape its caller parses,
// from the request and the stored state. Where the real answer depended on a game rule this title's
// server kept (match rewards, armor stat rolls, level-up and ad rewards), it answers the plainest
// thing the caller accepts: no reward, no stats rolled (a reroll still spends the token handed in).
// Chest contents and free-chest intervals come from the data file (ChestRewards, FreeChestHours).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using PlayFab.ClientModels;

namespace PlayFab.Internal
{
    public static partial class PlayFabBackend
    {
        public static RunCloudScriptResult RunCloudScript(string playFabId, RunCloudScriptRequest request)
        {
            Account account = GetAccount(playFabId);
            object parameters = request.Params;
            object results;
            switch (request.ActionId)
            {
                case "GetServerTime":
                    results = new Dictionary<string, object> { { "currentTime", EpochMilliseconds(DateTime.UtcNow) } };
                    break;
                case "SetupNewUser":
                    WriteData(account.Data, new Dictionary<string, string> { { "InitialAccountSetupCompleted", "true" } }, UserDataPermission.Private);
                    results = new Dictionary<string, object>();
                    break;
                case "UpdateForNewVersion":
                case "PlayerLeveledUp":
                case "RollNewArmorStats":
                case "GrantNativeXReward":
                    results = new Dictionary<string, object>();
                    break;
                case "GetStoreName":
                    LoadTitle();
                    results = _title.GetProperty("StoreId").GetString();
                    break;
                case "InitializeCharacter":
                    string characterType = Param(parameters, "characterType");
                    Character character = account.Characters.Find(c => c.Type == characterType) ?? GrantCharacter(account, characterType);
                    results = new Dictionary<string, object> { { "CharacterId", character.Id } };
                    break;
                case "GetAllUsersCharacters":
                    results = account.Characters.ConvertAll(c => (object)new Dictionary<string, object>
                    {
                        { "CharacterId", c.Id }, { "CharacterType", c.Type }, { "Data", c.Data }, { "Stats", c.Stats }
                    });
                    break;
                case "FetchUserStatistics":
                    Account player = GetAccount(Param(parameters, "playfabId"));
                    results = new Dictionary<string, object> { { "playfabId", player.PlayFabId }, { "userStats", player.Statistics } };
                    break;
                case "MatchCompleted":
                    results = MatchCompleted(account, parameters);
                    break;
                case "CheckForFreeChest":
                    results = CheckForFreeChest(account);
                    break;
                case "UnlockChest":
                    results = UnlockChest(account, Param(parameters, "chestId"));
                    break;
                case "RerollArmorStats":
                    results = RerollArmorStats(account, Param(parameters, "tokenId"), Param(parameters, "tokenInstanceId"));
                    break;
                default:
                    throw new PlayFabException(PlayFabErrorCode.CloudScriptNotFound, "Cloud script function not found: " + request.ActionId);
            }
            return new RunCloudScriptResult { ActionId = request.ActionId, ResultsEncoded = JsonSerializer.Serialize(results) };
        }

        private static long EpochMilliseconds(DateTime utc)
        {
            return (long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        /// <summary>Reads a member of the request's parameter object (an anonymous object).</summary>
        private static string Param(object parameters, string name)
        {
            var property = parameters != null ? parameters.GetType().GetProperty(name) : null;
            object value = property != null ? property.GetValue(parameters, null) : null;
            return value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : null;
        }

        private static void AddStat(Dictionary<string, int> stats, string name, int amount)
        {
            int value;
            stats.TryGetValue(name, out value);
            stats[name] = value + amount;
        }

        /// <summary>Records the match in the player's and the character's statistics; no currency is
        /// awarded (the reward rule is the title server's). Also tells the title's game version.</summary>
        private static Dictionary<string, object> MatchCompleted(Account account, object parameters)
        {
            int kills = int.Parse(Param(parameters, "kills"));
            int deaths = int.Parse(Param(parameters, "deaths"));
            int streak = int.Parse(Param(parameters, "highestKillStreak"));
            string matchResults = Param(parameters, "matchResults");
            AddStat(account.Statistics, "totalKills", kills);
            AddStat(account.Statistics, "totalDeaths", deaths);
            AddStat(account.Statistics, "gamesWon", matchResults == "won" ? 1 : 0);
            AddStat(account.Statistics, "gamesLost", matchResults == "lost" ? 1 : 0);
            int best;
            account.Statistics.TryGetValue("highestKillStreak", out best);
            account.Statistics["highestKillStreak"] = Math.Max(best, streak);
            Character character = account.Characters.Find(c => c.Id == Param(parameters, "characterId"));
            if (character != null)
            {
                AddStat(character.Stats, "kills", kills);
                AddStat(character.Stats, "deaths", deaths);
            }
            return new Dictionary<string, object>
            {
                { "currencyEarned", 0 },
                { "androidGameVersion", int.Parse(TitleDataValue("androidGameVersion")) }
            };
        }

        /// <summary>Grants each chest type whose free interval has passed since its last free grant
        /// (read-only data "lastFree&lt;chest&gt;", epoch ms) and answers "&lt;chest&gt;Id": instance id.</summary>
        private static Dictionary<string, object> CheckForFreeChest(Account account)
        {
            LoadTitle();
            var results = new Dictionary<string, object>();
            long now = EpochMilliseconds(DateTime.UtcNow);
            foreach (JsonProperty chest in _title.GetProperty("FreeChestHours").EnumerateObject())
            {
                string lastFreeKey = "lastFree" + chest.Name;
                UserDataRecord lastFree;
                if (account.ReadOnlyData.TryGetValue(lastFreeKey, out lastFree)
                    && now < long.Parse(lastFree.Value) + chest.Value.GetInt64() * 3600000L)
                {
                    continue;
                }
                ItemInstance instance = Grant(account, FindCatalogItem(null, chest.Name), null)[0];
                account.Inventory.Find(i => i.ItemInstanceId == instance.ItemInstanceId).Annotation = "free";
                WriteData(account.ReadOnlyData, new Dictionary<string, string> { { lastFreeKey, now.ToString(CultureInfo.InvariantCulture) } }, UserDataPermission.Private);
                results.Add(chest.Name + "Id", instance.ItemInstanceId);
            }
            return results;
        }

        /// <summary>Spends one use of the chest and grants the reward the data file's ChestRewards
        /// names for that chest: a gold bundle's currencies, an item (icon, armor), or rewardAmount of
        /// the currency coded in rewardItem (armor/titanium pieces).</summary>
        private static Dictionary<string, object> UnlockChest(Account account, string chestInstanceId)
        {
            ItemInstance chest = account.Inventory.Find(i => i.ItemInstanceId == chestInstanceId);
            if (chest == null)
            {
                throw new PlayFabException(PlayFabErrorCode.ItemNotFound, "Chest not found");
            }
            bool free = chest.Annotation == "free";
            ConsumeItem(account.PlayFabId, new ConsumeItemRequest { ItemInstanceId = chestInstanceId, ConsumeCount = 1 });

            JsonElement reward = _title.GetProperty("ChestRewards").GetProperty(chest.ItemId);
            string rewardType = reward.GetProperty("rewardType").GetString();
            string rewardItem = reward.GetProperty("rewardItem").GetString();
            int rewardAmount = reward.GetProperty("rewardAmount").GetInt32();
            if (rewardType == "ArmorPiece" || rewardType == "TitaniumPiece")
            {
                AddCurrency(account, rewardItem, rewardAmount);
            }
            else if (rewardType == "GoldBundle")
            {
                foreach (var pair in FindCatalogItem(null, rewardItem).Bundle.BundledVirtualCurrencies)
                {
                    AddCurrency(account, pair.Key, (int)pair.Value * rewardAmount);
                }
            }
            else
            {
                Grant(account, FindCatalogItem(null, rewardItem), null);
            }
            return new Dictionary<string, object>
            {
                { "rewardType", rewardType }, { "rewardItem", rewardItem }, { "rewardAmount", rewardAmount }, { "freeChest", free ? "true" : "false" }
            };
        }

        /// <summary>Spends one use of the token handed in, which must be an instance of the named token; the armor's
        /// stats are not rolled (the title server's rule).</summary>
        private static Dictionary<string, object> RerollArmorStats(Account account, string tokenId, string tokenInstanceId)
        {
            ItemInstance token = account.Inventory.Find(i => i.ItemInstanceId == tokenInstanceId);
            if (token == null || token.ItemId != tokenId)
            {
                throw new PlayFabException(PlayFabErrorCode.ItemNotFound, "Token not found");
            }
            ConsumeItem(account.PlayFabId, new ConsumeItemRequest { ItemInstanceId = tokenInstanceId, ConsumeCount = 1 });
            return new Dictionary<string, object>();
        }
    }
}
