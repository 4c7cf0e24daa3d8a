// Stand-in for the PlayFab title service (the game's backend, not rebuilt): a plain in-process title
// with accounts (Android device id, email+password, username+password; Facebook refused: there is no
// Facebook session here), per-user inventory, virtual currency, user/read-only/shared data, characters
// and statistics, and the title's catalogs, store and title data read from stubs/PlayFab/TitleData.json.
// Nothing is kept between runs. The title's cloud scripts are in PlayFabCloudScript.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using PlayFab.ClientModels;

namespace PlayFab.Internal
{
    /// <summary>An error answer of the title service.</summary>
    public class PlayFabException : Exception
    {
        public PlayFabErrorCode Code;

        public PlayFabException(PlayFabErrorCode code, string message) : base(message)
        {
            Code = code;
        }
    }

    public static partial class PlayFabBackend
    {
        /// <summary>Billing: Google Play receipts are answered unpaid unless a test sets this.</summary>
        public static bool GooglePlayPurchasesPaid;

        private class Character
        {
            public string Id;
            public string Type;
            public Dictionary<string, string> Data = new Dictionary<string, string>();
            public Dictionary<string, int> Stats = new Dictionary<string, int>();
        }

        private class Account
        {
            public string PlayFabId;
            public string AndroidDeviceId;
            public string Email;
            public string Username;
            public string Password;
            public string DisplayName;
            public string PhotonToken;
            public string PushDeviceToken;
            public DateTime Created;
            public DateTime? LastLogin;
            public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
            public List<ItemInstance> Inventory = new List<ItemInstance>();
            public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
            public Dictionary<string, UserDataRecord> ReadOnlyData = new Dictionary<string, UserDataRecord>();
            public Dictionary<string, UserDataRecord> PublisherData = new Dictionary<string, UserDataRecord>();
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
            public List<Character> Characters = new List<Character>();
        }

        private static readonly Random _random = new Random();
        private static List<Account> _accounts = new List<Account>();
        private static JsonElement _title;
        private static Dictionary<string, List<CatalogItem>> _catalogs;

        /// <summary>Forgets every account, reloads the title data file and logs the client out (tests).</summary>
        public static void Reset()
        {
            _accounts = new List<Account>();
            _catalogs = null;
            GooglePlayPurchasesPaid = false;
            PlayFabGoogleCloudMessaging._deviceToken = null;
            PlayFabClientAPI.Logout();
            PlayFabHttp.Clear();
        }

        public static bool IsValidPhotonToken(string playFabId, string token)
        {
            Account account = _accounts.Find(a => a.PlayFabId == playFabId);
            return account != null && token != null && account.PhotonToken == token;
        }

        #region Title data file

        private static void LoadTitle()
        {
            if (_catalogs != null)
            {
                return;
            }
            string path = Path.Combine(AppContext.BaseDirectory, "stubs", "PlayFab", "TitleData.json");
            _title = JsonDocument.Parse(File.ReadAllText(path)).RootElement;
            _catalogs = new Dictionary<string, List<CatalogItem>>();
            foreach (JsonProperty catalog in _title.GetProperty("Catalogs").EnumerateObject())
            {
                var items = new List<CatalogItem>();
                foreach (JsonElement e in catalog.Value.EnumerateArray())
                {
                    items.Add(ReadCatalogItem(e, catalog.Name));
                }
                _catalogs.Add(catalog.Name, items);
            }
        }

        /// <summary>A catalog entry as PlayFab describes it, except that CustomData is written as a
        /// JSON object and handed to the client as its JSON text.</summary>
        private static CatalogItem ReadCatalogItem(JsonElement e, string catalogVersion)
        {
            var item = new CatalogItem
            {
                ItemId = e.GetProperty("ItemId").GetString(),
                ItemClass = e.GetProperty("ItemClass").GetString(),
                CatalogVersion = catalogVersion,
                DisplayName = Text(e, "DisplayName"),
                Description = Text(e, "Description"),
                VirtualCurrencyPrices = UIntMap(e, "VirtualCurrencyPrices")
            };
            JsonElement value;
            if (e.TryGetProperty("CustomData", out value))
            {
                item.CustomData = value.GetRawText();
            }
            if (e.TryGetProperty("Consumable", out value))
            {
                item.Consumable = new CatalogItemConsumableInfo { UsageCount = value.GetProperty("UsageCount").GetUInt32() };
            }
            if (e.TryGetProperty("Bundle", out value))
            {
                item.Bundle = new CatalogItemBundleInfo { BundledItems = TextList(value, "BundledItems"), BundledVirtualCurrencies = UIntMap(value, "BundledVirtualCurrencies") };
            }
            return item;
        }

        private static string Text(JsonElement e, string name)
        {
            JsonElement value;
            return e.TryGetProperty(name, out value) ? value.GetString() : null;
        }

        private static List<string> TextList(JsonElement e, string name)
        {
            JsonElement value;
            if (!e.TryGetProperty(name, out value))
            {
                return null;
            }
            var list = new List<string>();
            foreach (JsonElement item in value.EnumerateArray())
            {
                list.Add(item.GetString());
            }
            return list;
        }

        private static Dictionary<string, uint> UIntMap(JsonElement e, string name)
        {
            JsonElement value;
            if (!e.TryGetProperty(name, out value))
            {
                return null;
            }
            var map = new Dictionary<string, uint>();
            foreach (JsonProperty p in value.EnumerateObject())
            {
                map.Add(p.Name, p.Value.GetUInt32());
            }
            return map;
        }

        private static CatalogItem FindCatalogItem(string catalogVersion, string itemId)
        {
            LoadTitle();
            foreach (var catalog in _catalogs)
            {
                if (catalogVersion == null || catalog.Key == catalogVersion)
                {
                    CatalogItem item = catalog.Value.Find(i => i.ItemId == itemId);
                    if (item != null)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        private static string TitleDataValue(string key)
        {
            LoadTitle();
            JsonElement value;
            return _title.GetProperty("TitleData").TryGetProperty(key, out value) ? value.GetString() : null;
        }

        #endregion

        #region Accounts

        private static string NewId(int hexDigits)
        {
            var bytes = new byte[hexDigits / 2];
            _random.NextBytes(bytes);
            return Convert.ToHexString(bytes);
        }

        private static Account GetAccount(string playFabId)
        {
            Account account = _accounts.Find(a => a.PlayFabId == playFabId);
            if (account == null)
            {
                throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
            }
            return account;
        }

        /// <summary>A new account starts with the currencies, items, characters and statistics the data
        /// file's NewUser entry names.</summary>
        private static Account CreateAccount()
        {
            LoadTitle();
            var account = new Account { PlayFabId = NewId(16), Created = DateTime.UtcNow };
            JsonElement newUser = _title.GetProperty("NewUser");
            foreach (JsonProperty currency in newUser.GetProperty("VirtualCurrency").EnumerateObject())
            {
                account.VirtualCurrency[currency.Name] = currency.Value.GetInt32();
            }
            foreach (string itemId in TextList(newUser, "Items"))
            {
                Grant(account, FindCatalogItem(null, itemId), null);
            }
            foreach (string characterType in TextList(newUser, "Characters"))
            {
                GrantCharacter(account, characterType);
            }
            foreach (JsonProperty statistic in newUser.GetProperty("Statistics").EnumerateObject())
            {
                account.Statistics[statistic.Name] = statistic.Value.GetInt32();
            }
            _accounts.Add(account);
            return account;
        }

        private static LoginResult Login(Account account, bool newlyCreated)
        {
            account.LastLogin = DateTime.UtcNow;
            return new LoginResult { PlayFabId = account.PlayFabId, NewlyCreated = newlyCreated };
        }

        public static LoginResult LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request)
        {
            Account account = _accounts.Find(a => a.AndroidDeviceId != null && a.AndroidDeviceId == request.AndroidDeviceId);
            if (account != null)
            {
                return Login(account, false);
            }
            if (request.CreateAccount != true)
            {
                throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
            }
            account = CreateAccount();
            account.AndroidDeviceId = request.AndroidDeviceId;
            return Login(account, true);
        }

        public static LoginResult LoginWithPlayFab(LoginWithPlayFabRequest request)
        {
            Account account = _accounts.Find(a => a.Username != null && string.Equals(a.Username, request.Username, StringComparison.OrdinalIgnoreCase));
            if (account == null || account.Password != request.Password)
            {
                throw new PlayFabException(PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password");
            }
            return Login(account, false);
        }

        public static LoginResult LoginWithEmailAddress(LoginWithEmailAddressRequest request)
        {
            Account account = _accounts.Find(a => a.Email != null && string.Equals(a.Email, request.Email, StringComparison.OrdinalIgnoreCase));
            if (account == null || account.Password != request.Password)
            {
                throw new PlayFabException(PlayFabErrorCode.InvalidEmailOrPassword, "Invalid email address or password");
            }
            return Login(account, false);
        }

        public static LoginResult LoginWithFacebook(LoginWithFacebookRequest request)
        {
            // Every Facebook login fails here and LinkFacebookAccount below fails the same way,
            // whereas PlayFab signs in or links a player whose Facebook access token is valid.
            throw new PlayFabException(PlayFabErrorCode.InvalidFacebookToken, "Facebook sign-in is not available: no Facebook session exists here");
        }

        public static LinkFacebookAccountResult LinkFacebookAccount(string playFabId, LinkFacebookAccountRequest request)
        {
            throw new PlayFabException(PlayFabErrorCode.InvalidFacebookToken, "Facebook sign-in is not available: no Facebook session exists here");
        }

        public static RegisterPlayFabUserResult RegisterPlayFabUser(RegisterPlayFabUserRequest request)
        {
            if (_accounts.Exists(a => a.Email != null && string.Equals(a.Email, request.Email, StringComparison.OrdinalIgnoreCase)))
            {
                throw new PlayFabException(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available");
            }
            string username = string.IsNullOrEmpty(request.Username) ? NewId(16).ToLowerInvariant() : request.Username;
            if (_accounts.Exists(a => a.Username != null && string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase)))
            {
                throw new PlayFabException(PlayFabErrorCode.UsernameNotAvailable, "Username not available");
            }
            Account account = CreateAccount();
            account.Email = request.Email;
            account.Username = username;
            account.Password = request.Password;
            Login(account, true);
            return new RegisterPlayFabUserResult { PlayFabId = account.PlayFabId };
        }

        public static GetPhotonAuthenticationTokenResult GetPhotonAuthenticationToken(string playFabId, GetPhotonAuthenticationTokenRequest request)
        {
            Account account = GetAccount(playFabId);
            account.PhotonToken = NewId(32);
            return new GetPhotonAuthenticationTokenResult { PhotonCustomAuthenticationToken = account.PhotonToken };
        }

        public static GetAccountInfoResult GetAccountInfo(string playFabId, GetAccountInfoRequest request)
        {
            Account account = GetAccount(request.PlayFabId ?? playFabId);
            // Only the title info is filled, and FirstLogin is set to the account's creation time;
            // PlayFab reports the time of the first login and also fills other account fields such
            // as Username.
            var info = new UserAccountInfo
            {
                TitleInfo = new UserTitleInfo { DisplayName = account.DisplayName, Created = account.Created, FirstLogin = account.Created, LastLogin = account.LastLogin }
            };
            return new GetAccountInfoResult { AccountInfo = info };
        }

        public static UpdateUserTitleDisplayNameResult UpdateUserTitleDisplayName(string playFabId, UpdateUserTitleDisplayNameRequest request)
        {
            Account account = GetAccount(playFabId);
            if (_accounts.Exists(a => a != account && string.Equals(a.DisplayName, request.DisplayName, StringComparison.OrdinalIgnoreCase)))
            {
                throw new PlayFabException(PlayFabErrorCode.NameNotAvailable, "Name not available");
            }
            account.DisplayName = request.DisplayName;
            return new UpdateUserTitleDisplayNameResult { DisplayName = account.DisplayName };
        }

        public static AndroidDevicePushNotificationRegistrationResult AndroidDevicePushNotificationRegistration(string playFabId, AndroidDevicePushNotificationRegistrationRequest request)
        {
            GetAccount(playFabId).PushDeviceToken = request.DeviceToken;
            return new AndroidDevicePushNotificationRegistrationResult();
        }

        #endregion

        #region Data and statistics

        /// <summary>Writes the given keys; a null value removes its key.</summary>
        private static void WriteData(Dictionary<string, UserDataRecord> records, Dictionary<string, string> data, UserDataPermission? permission)
        {
            foreach (var pair in data)
            {
                if (pair.Value == null)
                {
                    records.Remove(pair.Key);
                }
                else
                {
                    records[pair.Key] = new UserDataRecord { Value = pair.Value, Permission = permission ?? UserDataPermission.Private };
                }
            }
        }

        public static UpdateUserDataResult UpdateUserData(string playFabId, UpdateUserDataRequest request)
        {
            WriteData(GetAccount(playFabId).Data, request.Data, request.Permission);
            return new UpdateUserDataResult();
        }

        public static UpdateUserDataResult UpdateUserPublisherData(string playFabId, UpdateUserDataRequest request)
        {
            WriteData(GetAccount(playFabId).PublisherData, request.Data, request.Permission);
            return new UpdateUserDataResult();
        }

        /// <summary>Another player's data shows only its public records.</summary>
        public static GetUserDataResult GetUserData(string playFabId, GetUserDataRequest request, bool readOnly)
        {
            Account account = GetAccount(request.PlayFabId ?? playFabId);
            var data = new Dictionary<string, UserDataRecord>();
            foreach (var pair in readOnly ? account.ReadOnlyData : account.Data)
            {
                if ((request.Keys == null || request.Keys.Contains(pair.Key))
                    && (account.PlayFabId == playFabId || pair.Value.Permission == UserDataPermission.Public))
                {
                    data.Add(pair.Key, new UserDataRecord { Value = pair.Value.Value, Permission = pair.Value.Permission });
                }
            }
            return new GetUserDataResult { Data = data };
        }

        public static UpdateCharacterDataResult UpdateCharacterData(string playFabId, UpdateCharacterDataRequest request)
        {
            Character character = GetAccount(playFabId).Characters.Find(c => c.Id == request.CharacterId);
            if (character == null)
            {
                throw new PlayFabException(PlayFabErrorCode.CharacterNotFound, "Character not found");
            }
            foreach (var pair in request.Data)
            {
                if (pair.Value == null)
                {
                    character.Data.Remove(pair.Key);
                }
                else
                {
                    character.Data[pair.Key] = pair.Value;
                }
            }
            return new UpdateCharacterDataResult();
        }

        public static GetUserStatisticsResult GetUserStatistics(string playFabId)
        {
            return new GetUserStatisticsResult { UserStatistics = new Dictionary<string, int>(GetAccount(playFabId).Statistics) };
        }

        public static GetTitleDataResult GetTitleData(GetTitleDataRequest request)
        {
            LoadTitle();
            var data = new Dictionary<string, string>();
            foreach (JsonProperty p in _title.GetProperty("TitleData").EnumerateObject())
            {
                if (request.Keys == null || request.Keys.Contains(p.Name))
                {
                    data.Add(p.Name, p.Value.GetString());
                }
            }
            return new GetTitleDataResult { Data = data };
        }

        #endregion

        #region Catalog, store, inventory

        public static GetCatalogItemsResult GetCatalogItems(GetCatalogItemsRequest request)
        {
            LoadTitle();
            List<CatalogItem> catalog;
            // A null CatalogVersion makes Dictionary.TryGetValue throw ArgumentNullException here,
            // whereas PlayFab answers a request without a catalog version with the title's primary
            // catalog.
            _catalogs.TryGetValue(request.CatalogVersion, out catalog);
            return new GetCatalogItemsResult { Catalog = catalog != null ? new List<CatalogItem>(catalog) : new List<CatalogItem>() };
        }

        /// <summary>A store lists catalog items at their catalog virtual-currency prices, with the
        /// real-money prices the store names.</summary>
        public static GetStoreItemsResult GetStoreItems(GetStoreItemsRequest request)
        {
            LoadTitle();
            JsonElement store;
            if (request.StoreId == null || !_title.GetProperty("Stores").TryGetProperty(request.StoreId, out store))
            {
                throw new PlayFabException(PlayFabErrorCode.StoreNotFound, "Store not found");
            }
            var items = new List<StoreItem>();
            foreach (JsonElement storeItem in store.EnumerateArray())
            {
                CatalogItem item = FindCatalogItem(request.CatalogVersion, storeItem.GetProperty("ItemId").GetString());
                if (item != null)
                {
                    items.Add(new StoreItem
                    {
                        ItemId = item.ItemId,
                        RealCurrencyPrices = UIntMap(storeItem, "RealCurrencyPrices")
                    });
                }
            }
            return new GetStoreItemsResult { Store = items };
        }

        private static ItemInstance Copy(ItemInstance i)
        {
            return new ItemInstance
            {
                ItemId = i.ItemId, ItemInstanceId = i.ItemInstanceId, ItemClass = i.ItemClass,
                Expiration = i.Expiration, RemainingUses = i.RemainingUses, Annotation = i.Annotation, CatalogVersion = i.CatalogVersion,
                UnitCurrency = i.UnitCurrency,
                CustomData = i.CustomData != null ? new Dictionary<string, string>(i.CustomData) : null
            };
        }

        public static GetUserInventoryResult GetUserInventory(string playFabId)
        {
            Account account = GetAccount(playFabId);
            return new GetUserInventoryResult
            {
                Inventory = account.Inventory.ConvertAll(Copy),
                VirtualCurrency = new Dictionary<string, int>(account.VirtualCurrency)
            };
        }

        /// <summary>
        /// Adds the item to the inventory (a consumable joins an instance of the same item, adding its
        /// uses), then its bundled items and currencies. Returns the granted instances.
        /// </summary>
        private static List<ItemInstance> Grant(Account account, CatalogItem item, string currency)
        {
            var granted = new List<ItemInstance>();
            int? uses = item.Consumable != null ? (int?)item.Consumable.UsageCount : null;
            ItemInstance instance = uses != null ? account.Inventory.Find(i => i.ItemId == item.ItemId && i.RemainingUses != null) : null;
            if (instance != null)
            {
                instance.RemainingUses += uses;
            }
            else
            {
                instance = new ItemInstance
                {
                    ItemId = item.ItemId, ItemInstanceId = NewId(16), ItemClass = item.ItemClass, CatalogVersion = item.CatalogVersion,
                    RemainingUses = uses, UnitCurrency = currency
                };
                account.Inventory.Add(instance);
            }
            granted.Add(Copy(instance));
            if (item.Bundle != null)
            {
                if (item.Bundle.BundledItems != null)
                {
                    foreach (string itemId in item.Bundle.BundledItems)
                    {
                        granted.AddRange(Grant(account, FindCatalogItem(item.CatalogVersion, itemId) ?? FindCatalogItem(null, itemId), currency));
                    }
                }
                if (item.Bundle.BundledVirtualCurrencies != null)
                {
                    foreach (var pair in item.Bundle.BundledVirtualCurrencies)
                    {
                        AddCurrency(account, pair.Key, (int)pair.Value);
                    }
                }
            }
            return granted;
        }

        private static void AddCurrency(Account account, string currency, int amount)
        {
            int balance;
            account.VirtualCurrency.TryGetValue(currency, out balance);
            account.VirtualCurrency[currency] = balance + amount;
        }

        /// <summary>A new character's data holds its champion's default loadout (the catalog entry's
        /// Default* values) under the keys the game reads it by (equipped*).</summary>
        private static Character GrantCharacter(Account account, string characterType)
        {
            var character = new Character { Id = NewId(16), Type = characterType };
            CatalogItem champion = FindCatalogItem(null, characterType);
            if (champion != null && champion.CustomData != null)
            {
                foreach (JsonProperty p in JsonDocument.Parse(champion.CustomData).RootElement.EnumerateObject())
                {
                    if (p.Name.StartsWith("Default"))
                    {
                        character.Data["equipped" + p.Name.Substring("Default".Length)] = p.Value.GetString();
                    }
                }
            }
            account.Characters.Add(character);
            return character;
        }

        public static PurchaseItemResult PurchaseItem(string playFabId, PurchaseItemRequest request)
        {
            Account account = GetAccount(playFabId);
            CatalogItem item = FindCatalogItem(request.CatalogVersion, request.ItemId);
            if (item == null)
            {
                throw new PlayFabException(PlayFabErrorCode.ItemNotFound, "Item not found: " + request.ItemId);
            }
            uint price;
            if (item.VirtualCurrencyPrices == null || request.VirtualCurrency == null || !item.VirtualCurrencyPrices.TryGetValue(request.VirtualCurrency, out price))
            {
                throw new PlayFabException(PlayFabErrorCode.WrongVirtualCurrency, "Item " + request.ItemId + " cannot be bought with " + request.VirtualCurrency);
            }
            if (price != request.Price)
            {
                throw new PlayFabException(PlayFabErrorCode.WrongPrice, "Wrong price for " + request.ItemId + ": it costs " + price);
            }
            int balance;
            account.VirtualCurrency.TryGetValue(request.VirtualCurrency, out balance);
            if (balance < price)
            {
                throw new PlayFabException(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
            }
            AddCurrency(account, request.VirtualCurrency, -(int)price);
            return new PurchaseItemResult { Items = Grant(account, item, request.VirtualCurrency) };
        }

        public static ConsumeItemResult ConsumeItem(string playFabId, ConsumeItemRequest request)
        {
            Account account = GetAccount(playFabId);
            ItemInstance instance = account.Inventory.Find(i => i.ItemInstanceId == request.ItemInstanceId);
            if (instance == null)
            {
                throw new PlayFabException(PlayFabErrorCode.ItemNotFound, "Item instance not found");
            }
            if (instance.RemainingUses == null || instance.RemainingUses < request.ConsumeCount)
            {
                throw new PlayFabException(PlayFabErrorCode.NoRemainingUses, "Not enough uses left");
            }
            instance.RemainingUses -= request.ConsumeCount;
            if (instance.RemainingUses == 0)
            {
                account.Inventory.Remove(instance);
            }
            return new ConsumeItemResult();
        }

        /// <summary>
        /// Billing: there is no Google Play here, so a receipt is unpaid unless a test has set
        /// GooglePlayPurchasesPaid; then the receipt's product is granted from the catalog.
        /// </summary>
        public static ValidateGooglePlayPurchaseResult ValidateGooglePlayPurchase(string playFabId, ValidateGooglePlayPurchaseRequest request)
        {
            Account account = GetAccount(playFabId);
            if (!GooglePlayPurchasesPaid)
            {
                throw new PlayFabException(PlayFabErrorCode.InvalidReceipt, "Purchase not paid: no Google Play billing exists here");
            }
            // The receipt's signature is never checked and only its productId is read, whereas
            // PlayFab verifies the receipt with Google Play before granting anything.
            string productId = JsonDocument.Parse(request.ReceiptJson).RootElement.GetProperty("productId").GetString();
            CatalogItem item = FindCatalogItem(null, productId);
            if (item == null)
            {
                throw new PlayFabException(PlayFabErrorCode.ItemNotFound, "Item not found: " + productId);
            }
            Grant(account, item, request.CurrencyCode);
            return new ValidateGooglePlayPurchaseResult();
        }

        #endregion
    }
}
