/*
 * Holds the device's persisted settings and its runtime session state in one object, and raises a
 * change notice whenever a value changes. Most properties read a KeyValueItem row named after the
 * property through GetDbValue, which picks the typed column from the property's type and uses the
 * supplied default only when no row exists; writes go through SetDbValue. Language, coordinates
 * and Dictionary use the inherited GetValue/SetValue instead. The API token and the database
 * password live in secure storage, and plain backing fields hold session flags such as screen,
 * sync and offline state. Several defaults come from the injected config, so the constructor must
 * assign Config before RefreshLanguage runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VeltaZa.Common.Models.VeltaZa.Enums;
using Alvono.Base.Common.Enums;
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Models;
using Alvono.Forms.Services;
using Lantetec.SelfCheckout.Resources;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Lantetec.Domain.Interfaces;
using SimpleInjector;
using Lantetec.Domain.Attributes;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Sqlite;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Models;
using Lantetec.Domain.Repositories;
using Lantetec.Ticketstorage;
using Lantetec.Domain.Configuration;

namespace Lantetec.SelfCheckout
{
    /// <summary>
    /// Almost every setter follows one pattern: compare with what the getter returns now, return on
    /// equality, otherwise write and raise. A write therefore costs a read first. Most persisted
    /// properties also query the repository on every get instead of caching.
    /// </summary>
    public class GlobalState : BaseSettings, IGlobalState
    {
        #region fields

        /// <summary>
        /// Source of every GetDbValue lookup, with rows keyed by property name. The constructor
        /// hands the same repository to BaseSettings.
        /// </summary>
        private readonly IRepository<KeyValueItem> _settingItemRepository;
        private readonly IRepository<KeyValueItem> _settingItemStorage;
        /// <summary>
        /// Instance localizer used to switch language and to translate list labels. The static
        /// Localizer type is separate and is called only for the default language name.
        /// </summary>
        private readonly ILocalizer _localizer;
        /// <summary>
        /// Loads the Location entity on the first Location read and whenever LocationId changes to
        /// a positive id.
        /// </summary>
        private readonly IRepository<Location> _locationRepository;
        /// <summary>
        /// Queried on every Backoffice read, so payment type changes show up at once.
        /// </summary>
        private readonly IRepository<DbPaymentType> _paymentTypeRepository;
        /// <summary>
        /// Holds the API token under key ApiToken and the database password under Db_Password.
        /// </summary>
        private readonly ISecureStorage _secureStorage;
        private readonly ILocalPreferences _preferences;

        #endregion fields
        /// <summary>
        /// Wires the dependencies and sets the runtime-only values: ModelName from the device info
        /// and StartTime from the clock. settingItemRepository serves both the base class and
        /// GetDbValue.
        /// </summary>
        public GlobalState(IRepository<KeyValueItem> settingItemRepository,
                            IRepository<KeyValueItem> settingItemStorage,
                            IGlobalStateConfig globalStateConfig,
                            IImportedSettingItemRepository importedSettingItemRepository,
                            ILocalizer localizer,
                            IRepository<Location> locationRepository,
                            ISecureStorage secureStorage,
                            IDeviceInfo deviceInfo,
                            ILocalPreferences preferences,
                            IRepository<DbPaymentType> paymentTypeRepository) : base(settingItemRepository)
        {
            _paymentTypeRepository = paymentTypeRepository;
            _settingItemRepository = settingItemRepository;
            _settingItemStorage = settingItemStorage;
            _localizer = localizer;

            // Assigned once here. The getter is the only way other code reaches the repository.
            ImportedSettingItem = importedSettingItemRepository;
            // Goes through the private setter, which also announces every property derived from
            // the config.
            Config = globalStateConfig;

            // RefreshLanguage reads SelectedLanguageCode, whose default comes from Config. Calling
            // it before the Config assignment would fall back to the static localizer's default
            // language.
            RefreshLanguage();
            ModelName = deviceInfo.Model;
            _locationRepository = locationRepository;
            // Records when this instance was built. It is never read from storage.
            StartTime = DateTime.Now;
            _secureStorage = secureStorage;
            _preferences = preferences;
        }

        private IGlobalStateConfig _config;
        /// <summary>
        /// Supplies defaults for URL, date and flag properties. Its setter is private and is called
        /// only by the constructor.
        /// </summary>
        public IGlobalStateConfig Config
        {
            get => _config;
            private set
            {
                // Equals copes with null on either side, so assigning the same instance again
                // raises nothing.
                if (Equals(_config, value))
                {
                    return;
                }
                _config = value;
                RaisePropertyChanged(nameof(WebUrl));
                RaisePropertyChanged(nameof(SelectedLanguageCode));
                RaisePropertyChanged(nameof(SaleMode));
                RaisePropertyChanged(nameof(LogUrl));
                RaisePropertyChanged(nameof(LastSyncDate));
                RaisePropertyChanged(nameof(IsEnabledEkasa));
                RaisePropertyChanged(nameof(CapacityServiceUrl));
                RaisePropertyChanged(nameof(ShiftStart));
                RaisePropertyChanged(nameof(LoginTime));
                RaisePropertyChanged(nameof(MobileWebApiUrl));
                RaisePropertyChanged(nameof(UseSecondDeviceService));
                RaisePropertyChanged(nameof(SolutionConfig));
                // Config is announced last, after all the properties that depend on it.
                RaisePropertyChanged(nameof(Config));

            }
        }


        /// <summary>
        /// Registration needs all three: a non-empty API token (cached or loaded from secure
        /// storage), a nonzero DeviceId and a nonzero CompanyId. Example: token present, DeviceId
        /// 12, CompanyId 0 gives false. The token is awaited first, then both settings are read.
        /// </summary>
        public async Task<bool> CheckIsRegistered()
        {
            return !string.IsNullOrEmpty(await GetApiToken())
                && DeviceId != 0
                && CompanyId != 0;
        }

        /// <summary>
        /// Exposes the imported-settings repository given to the constructor.
        /// </summary>
        [CustomIgnore]
        public IImportedSettingItemRepository ImportedSettingItem { get; private set; }

        /// <summary>
        /// Returns the cached token. It loads from secure storage only while the cache is null or
        /// empty, so an empty stored token is fetched again on each call.
        /// </summary>
        [CustomIgnore]
        public async Task<string> GetApiToken()
        {
            if (string.IsNullOrEmpty(_apiToken))
                _apiToken = await GetSecure("ApiToken");
            return _apiToken;
        }

        /// <summary>
        /// In-memory copy of the secure-storage token, shared by GetApiToken and SetApiToken.
        /// </summary>
        [CustomIgnore]
        private string _apiToken;

        /// <summary>
        /// Updates the cache before the storage write completes, so GetApiToken returns the new
        /// value at once, even if the returned task later faults.
        /// </summary>
        [CustomIgnore]
        public Task SetApiToken(string apiToken)
        {              
                _apiToken = apiToken;
                return SetSecure("ApiToken", apiToken);            
        }

        private string _appName;

        /// <summary>
        /// Held only in memory and compared ordinally, so a difference in case counts as a change.
        /// </summary>
        public string AppName
        {
            get => _appName;
            set
            {
                if (string.Equals(_appName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _appName = value;
                RaisePropertyChanged(nameof(AppName));
            }
        }

        /// <summary>
        /// Stored as a JSON string. Each read deserializes a fresh User, so edits to the returned
        /// object persist only when it is assigned back. Assigning null stores the JSON literal
        /// null, which reads back as null.
        /// </summary>
        public User LoggedUser
        {
            get
            {
                var loggedUserJson = GetDbValue<string>(nameof(LoggedUser), null);
                if (!string.IsNullOrEmpty(loggedUserJson))
                    return JsonConvert.DeserializeObject<User>(loggedUserJson);
                else
                    return null;
            }
            set
            {
                // Compares with a freshly deserialized copy, so whether this returns early depends
                // on how User defines Equals.
                if (Equals(LoggedUser, value))
                    return;

                var json = JsonConvert.SerializeObject(value);
                SetDbValue(nameof(LoggedUser), json);
                RaisePropertyChanged(nameof(LoggedUser));
            }
        }

        private List<User> _loggedUsers;
        /// <summary>
        /// Deserialized once and then cached for the instance's lifetime. A missing or empty row
        /// yields an empty list. Callers change the returned list in place and then call
        /// UpdateLoggedUsers to write it.
        /// </summary>
        public List<User> LoggedUsers
        {
            get
            {
                if (_loggedUsers == null)
                {
                    var loggedUsersJson = GetDbValue<string>(nameof(LoggedUsers), null);
                    _loggedUsers = string.IsNullOrEmpty(loggedUsersJson)
                    ? new List<User>()
                    : JsonConvert.DeserializeObject<List<User>>(loggedUsersJson);
                }
                return _loggedUsers;
            }
        }
        /// <summary>
        /// Serializes the cached list as it stands and writes it under the LoggedUsers key. Unlike
        /// the setters, it raises no change notice.
        /// </summary>
        public void UpdateLoggedUsers()
        {
            if (_loggedUsers == null)
                _loggedUsers = new List<User>();
            var loggedUsersJson = JsonConvert.SerializeObject(_loggedUsers);
            SetDbValue(nameof(LoggedUsers), loggedUsersJson);
        }

        /// <summary>
        /// A row wins over the config default. A row whose string column is null reads as an empty
        /// string, not as the default, because GetDbValue substitutes "" for it.
        /// </summary>
        public string WebUrl
        {
            get => GetDbValue<string>(nameof(WebUrl), Config.GetDefaultValue<string>(nameof(WebUrl))) ?? Config.GetDefaultValue<string>(nameof(WebUrl));
            set
            {
                if (string.Equals(WebUrl, value, StringComparison.Ordinal))
                {
                    return;
                }
                SetDbValue(nameof(WebUrl), value);
                RaisePropertyChanged(nameof(WebUrl));
            }
        }

        /// <summary>
        /// Uses the inherited GetValue/SetValue store, not GetDbValue. The default is the config's
        /// value when Config is set and has one, otherwise the static localizer's default language
        /// name.
        /// </summary>
        public string SelectedLanguageCode
        {
            get
            {
                var defaultLanguageCode = Config?.GetDefaultValue<string>(nameof(SelectedLanguageCode))
                                          ?? Localizer.GetDefaultLanguageName();
                return GetValue(nameof(SelectedLanguageCode), defaultLanguageCode);
            }
            // The order matters. The code is saved first so RefreshLanguage, which reads this
            // property back, sees the new value. The localizer switches before the thread culture
            // does.
            set
            {
                if (string.Equals(SelectedLanguageCode, value, StringComparison.Ordinal))
                {
                    return;
                }
                SetValue(nameof(SelectedLanguageCode), value);
                _localizer.SetLanguage(value);
                RefreshLanguage();
                RaisePropertyChanged(nameof(SelectedLanguageCode));
            }
        }

        /// <summary>
        /// Stored as an int. The config default string goes through Enum.Parse on every read,
        /// before the row is looked up. Config must therefore be set and name a valid SaleModeEnum
        /// member, even when a value is already stored.
        /// </summary>
        public SaleModeEnum SaleMode
        {
            get => (SaleModeEnum)GetDbValue(nameof(SaleMode), (int)Enum.Parse(typeof(SaleModeEnum), Config?.GetDefaultValue<string>(nameof(SaleMode))));
            set
            {
                if (SaleMode == value)
                {
                    return;
                }
                SetDbValue(nameof(SaleMode), (int)value);
                RaisePropertyChanged(nameof(SaleMode));
            }
        }

        /// <summary>
        /// Built anew on each access. RefreshLanguage accepts only the codes listed here, so
        /// supporting another language means adding it to this list.
        /// </summary>
        public List<LanguageItem> Languages => new List<LanguageItem>
        {
            new LanguageItem { Name = "English", Code = "en-US" },
            new LanguageItem { Name = "Slovenčina", Code = "sk-SK" },
                    new LanguageItem { Name = "Dutch", Code = "nl-NL" },
        };

        /// <summary>
        /// Labels are translated on each access, so reading again after a language change gives
        /// text in the new language.
        /// </summary>
        public List<EnumItem<SaleModeEnum>> SaleModes => new List<EnumItem<SaleModeEnum>>
        {
            new EnumItem<SaleModeEnum>(SaleModeEnum.Menu, _localizer.Translate("Menu")),
            new EnumItem<SaleModeEnum>(SaleModeEnum.NumericInput, _localizer.Translate("NumericInput")),
            new EnumItem<SaleModeEnum>(SaleModeEnum.Tags, _localizer.Translate("Tags")),

        };

        /// <summary>
        /// Translated per access like SaleModes. Right comes first and is also the fallback of the
        /// Handedness property.
        /// </summary>
        public List<EnumItem<Handedness>> Handednesses => new List<EnumItem<Handedness>>
        {
            new EnumItem<Handedness>(Handedness.Right, _localizer.Translate("Right")),
            new EnumItem<Handedness>(Handedness.Left, _localizer.Translate("Left")),
        };

        /// <summary>
        /// Reads 0 when no row exists.
        /// </summary>
        public int ShiftId
        {
            get => GetDbValue(nameof(ShiftId), 0);
            set
            {
                if (ShiftId == value)
                    return;
                SetDbValue(nameof(ShiftId), value);
                RaisePropertyChanged(nameof(ShiftId));
            }
        }

        /// <summary>
        /// Reads 1 when no row exists. GetNextTicketNumber is the usual writer.
        /// </summary>
        public int LastTicketNumber
        {
            get => GetDbValue(nameof(LastTicketNumber), 1);
            set
            {
                if (LastTicketNumber == value)
                    return;
                SetDbValue(nameof(LastTicketNumber), value);
                RaisePropertyChanged(nameof(LastTicketNumber));
            }
        }

        /// <summary>
        /// Null only when no row exists. A row whose int column is null reads as 0, because
        /// GetDbValue substitutes 0 before converting.
        /// </summary>
        public int? PrinterPaperWidth
        {
            get => GetDbValue<int?>(nameof(PrinterPaperWidth), null);
            set
            {
                if (Nullable.Equals(PrinterPaperWidth, value))
                    return;
                SetDbValue(nameof(PrinterPaperWidth), value);
                RaisePropertyChanged(nameof(PrinterPaperWidth));
            }
        }

        /// <summary>
        /// Reads 1 when no row exists. GetNextOrderNumber is the usual writer.
        /// </summary>
        public int LastOrderNumber
        {
            get => GetDbValue(nameof(LastOrderNumber), 1);
            set
            {
                if (LastOrderNumber == value)
                    return;
                SetDbValue(nameof(LastOrderNumber), value);
                RaisePropertyChanged(nameof(LastOrderNumber));
            }
        }

        /// <summary>
        /// Pre-increments through the property: read, add one, write through the setter, then read
        /// again to return. With no row, the first call reads the default 1, writes 2 and returns
        /// 2. With 41 stored, it returns 42.
        /// </summary>
        public int GetNextTicketNumber()
        {
            LastTicketNumber++;
            return LastTicketNumber;
        }

        /// <summary>
        /// Same read-increment-write sequence as GetNextTicketNumber. Example: with 7 stored, it
        /// writes and returns 8.
        /// </summary>
        public int GetNextOrderNumber()
        {
            LastOrderNumber++;
            return LastOrderNumber;
        }

        /// <summary>
        /// An empty string when unset, with no config default.
        /// </summary>
        public string Environment
        {
            get => GetDbValue(nameof(Environment), string.Empty);
            set
            {
                if (string.Equals(Environment, value, StringComparison.Ordinal))
                    return;
                SetDbValue(nameof(Environment), value);
                RaisePropertyChanged(nameof(Environment));
            }
        }

        /// <summary>
        /// Stored as the enum member's name. An empty, missing or unparsable value falls back to
        /// Time. Enum.TryParse also accepts numeric text, so a stored digit string parses as the
        /// member with that value.
        /// </summary>
        public SyncTypeEnum SyncType
        {
            get => Enum.TryParse(GetDbValue(nameof(SyncType), string.Empty), out SyncTypeEnum val) ? val : SyncTypeEnum.Time;
            set
            {
                if (SyncType == value)
                    return;
                SetDbValue(nameof(SyncType), value.ToString());
                RaisePropertyChanged(nameof(SyncType));
            }
        }

        /// <summary>
        /// Stored by name like SyncType. An empty or unknown value falls back to Right.
        /// </summary>
        public Handedness Handedness
        {
            get => Enum.TryParse(GetDbValue((nameof(Handedness)), string.Empty), out Handedness val) ? val : Handedness.Right;
            set
            {
                if (Handedness == value)
                    return;
                SetDbValue((nameof(Handedness)), value.ToString());
                RaisePropertyChanged(nameof(Handedness));
            }
        }

        /// <summary>
        /// Zero means unregistered to CheckIsRegistered. The setter also announces IsProxy, which
        /// compares ProxyDeviceId with this id.
        /// </summary>
        public int DeviceId
        {
            get => GetDbValue<int>(nameof(DeviceId), 0);
            set
            {
                if (DeviceId == value)
                    return;
                SetDbValue(nameof(DeviceId), value);
                RaisePropertyChanged(nameof(IsProxy));
                RaisePropertyChanged(nameof(DeviceId));
            }
        }

        /// <summary>
        /// A plain string setting that reads as empty when unset.
        /// </summary>
        [CustomIgnore]
        public string DeviceName
        {
            get => GetDbValue(nameof(DeviceName), string.Empty);
            set
            {
                if (string.Equals(DeviceName, value, StringComparison.Ordinal))
                    return;
                SetDbValue(nameof(DeviceName), value);
                RaisePropertyChanged(nameof(DeviceName));
            }
        }

        /// <summary>
        /// Read from the long column. A missing row or a null column both read as 0.
        /// </summary>
        public long DeviceNumber
        {
            get => GetDbValue(nameof(DeviceNumber), 0L);
            set
            {
                if (DeviceNumber == value)
                    return;
                SetDbValue(nameof(DeviceNumber), value);
                RaisePropertyChanged(nameof(DeviceNumber));
            }
        }

        /// <summary>
        /// Zero when unset, which makes CheckIsRegistered return false.
        /// </summary>
        public int CompanyId
        {
            get => GetDbValue(nameof(CompanyId), 0);
            set
            {
                if (CompanyId == value)
                    return;
                SetDbValue(nameof(CompanyId), value);
                RaisePropertyChanged(nameof(CompanyId));
            }
        }


        /// <summary>
        /// An empty string when unset.
        /// </summary>
        public string CompanyName
        {
            get => GetDbValue(nameof(CompanyName), string.Empty);
            set
            {
                if (string.Equals(CompanyName, value, StringComparison.Ordinal))
                    return;
                SetDbValue(nameof(CompanyName), value);
                RaisePropertyChanged(nameof(CompanyName));
            }
        }

        /// <summary>
        /// The config default applies only while no row exists.
        /// </summary>
        public string LogUrl
        {
            get => GetDbValue<string>(nameof(LogUrl), Config.GetDefaultValue<string>(nameof(LogUrl)));
            set
            {
                if (string.Equals(LogUrl, value, StringComparison.Ordinal))
                {
                    return;
                }
                SetDbValue(nameof(LogUrl), value);
                RaisePropertyChanged(nameof(LogUrl));
            }
        }
        /// <summary>
        /// The cached Location entity is reloaded only when the id changes and SetDbValue reports
        /// success. An id of zero or less clears the entity, so the getter returns its placeholder.
        /// The three notices are raised even when nothing changed.
        /// </summary>
        public int LocationId
        {
            get => GetDbValue<int>(nameof(LocationId), 0);
            set
            {
                // The && short-circuits, so SetDbValue is not called at all for an unchanged id.
                if (LocationId != value && SetDbValue(nameof(LocationId), value))
                {
                    Location = value > 0 ? _locationRepository.Find(LocationId) : null;
                }
                RaisePropertyChanged(nameof(Location));
                RaisePropertyChanged(nameof(RestaurantMode));
                RaisePropertyChanged(nameof(LocationId));
            }
        }

        private Location location;
        /// <summary>
        /// Never returns null. Without an entity, each read builds a new placeholder that carries
        /// LocationId and LocationName and is not cached. A loaded entity stays cached until the
        /// LocationId setter replaces it.
        /// </summary>
        public Location Location
        {
            get
            {
                // Lazy load for a stored id. If Find returns null, the lookup runs again on the
                // next read.
                if (location == null && LocationId > 0)
                    location = _locationRepository.Find(LocationId);
                return location ?? new Location
                {
                    Id = LocationId,
                    Name = LocationName
                };
            }
            // Assigned only by the LocationId setter. RestaurantMode depends on the entity's type,
            // hence its notice.
            private set
            {
                if (Equals(location, value))
                {
                    return;
                }
                location = value;
                RaisePropertyChanged(nameof(RestaurantMode));
                RaisePropertyChanged(nameof(Location));
            }
        }

        /// <summary>
        /// Also announces Location and RestaurantMode, because the placeholder Location takes its
        /// name from this value.
        /// </summary>
        public string LocationName
        {
            get => GetDbValue(nameof(LocationName), "");
            set
            {
                if (string.Equals(LocationName, value, StringComparison.Ordinal))
                    return;
                SetDbValue(nameof(LocationName), value);
                RaisePropertyChanged(nameof(Location));
                RaisePropertyChanged(nameof(RestaurantMode));
                RaisePropertyChanged(nameof(LocationName));
            }
        }


        /// <summary>
        /// Kept through the inherited GetValue/SetValue, like Latitude, not in the KeyValueItem
        /// columns. Null means unset.
        /// </summary>
        public decimal? Longitude
        {
            get => GetValue<decimal?>(nameof(Longitude));
            set
            {
                if (Nullable.Equals(Longitude, value))
                {
                    return;
                }
                SetValue(nameof(Longitude), value);
                RaisePropertyChanged(nameof(Longitude));
            }
        }

        /// <summary>
        /// Same storage path and null handling as Longitude.
        /// </summary>
        public decimal? Latitude
        {
            get => GetValue<decimal?>(nameof(Latitude));
            set
            {
                if (Nullable.Equals(Latitude, value))
                    return;
                SetValue(nameof(Latitude), value);
                RaisePropertyChanged(nameof(Latitude));
            }
        }

        /// <summary>
        /// Sets the current thread's culture, UI culture and resource culture from
        /// SelectedLanguageCode. A code missing from Languages, for example de-DE, falls back to
        /// the static localizer's default. An empty code leaves all three unchanged. Only the
        /// calling thread is affected.
        /// </summary>
        protected void RefreshLanguage()
        {
            if (!string.IsNullOrEmpty(SelectedLanguageCode))
            {
                var code = Languages.Find(c => c.Code == SelectedLanguageCode)?.Code ?? Localizer.GetDefaultLanguageName();

                // The chained assignment gives all three one shared CultureInfo. The constructor
                // throws CultureNotFoundException if the name is not a known culture.
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture =
                           AppResources.Culture = new CultureInfo(code);
            }
        }

        /// <summary>
        /// Convert.ChangeType cannot target Nullable&lt;T&gt;, so a nullable target is converted to
        /// its underlying type, and a null value returns default, which is null. Example:
        /// ChangeType&lt;int?&gt;(5) converts to int 5, which unboxes into int? 5.
        /// ChangeType&lt;DateTime?&gt;(null) returns null.
        /// </summary>
        public static T ChangeType<T>(object value)
        {
            var t = typeof(T);

            if (t.IsGenericType && t.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
            {
                if (value == null)
                {
                    return default;
                }
                t = Nullable.GetUnderlyingType(t);
            }

            return (T)Convert.ChangeType(value, t);
        }
        /// <summary>
        /// Looks up the row by key and reads the column that matches T's type code, unwrapping
        /// Nullable first. The default applies only when no row exists. A row with an empty column
        /// yields that type's zero instead: "" for strings, 0 for numbers, false for bools. Enum
        /// properties pass an int default, so they take the Int32 path.
        /// </summary>
        private T GetDbValue<T>(string name, T defaultValue)
        {
            try
            {
                var val = defaultValue;

                var item = _settingItemRepository.Find(name);
                if (item != null)
                {
                    // For int? this gives Int32, so nullable and plain ints share the int column.
                    var typeCode = Type.GetTypeCode(Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
                    switch (typeCode)
                    {
                        case TypeCode.String:
                            val = ChangeType<T>(item.StringValue ?? "");
                            break;

                        case TypeCode.Int32:
                            val = ChangeType<T>(item.IntValue ?? 0);
                            break;

                        case TypeCode.Int64:
                            val = ChangeType<T>(item.LongValue ?? 0L);
                            break;

                        case TypeCode.Decimal:
                            val = ChangeType<T>(item.DecimalValue ?? 0);
                            break;

                        case TypeCode.DateTime:
                            // There is no zero fallback here. A null DateTimeValue becomes null
                            // for DateTime? targets.
                            val = ChangeType<T>(item.DateTimeValue);
                            break;

                        case TypeCode.Boolean:
                            // Bools live in the int column, and any nonzero value is true.
                            // Example: UseVat defaults to true, but a row whose IntValue is null
                            // reads as false.
                            val = ChangeType<T>(Convert.ToBoolean(item.IntValue ?? 0));
                            break;
                        default:
                            // Other types fall back to the string column, and the stored text must
                            // be convertible to T.
                            val = ChangeType<T>(item.StringValue);
                            break;
                    }
                }
                else
                {
                    val = defaultValue;
                }

                return val;
            }
            catch (Exception) { throw; }
        }

        private static string Key { get; set; }

        /// <summary>
        /// Thin async wrapper over the secure storage. Callers pass the literal keys ApiToken and
        /// Db_Password.
        /// </summary>
        private async Task<string> GetSecure(string key)
        {
            var value = await _secureStorage.GetAsync(key);
            return value;
        }

        /// <summary>
        /// Returns the storage task unawaited, so any failure surfaces in the caller's await.
        /// </summary>
        private Task SetSecure(string key, string value)
        {
            return _secureStorage.SetAsync(key, value);
        }

        /// <summary>
        /// Read from the DateTime column. A row with no date gives null, not the config default.
        /// </summary>
        public DateTime? LastSyncDate
        {
            get => GetDbValue<DateTime?>(nameof(LastSyncDate), Config.GetDefaultValue<DateTime?>(nameof(LastSyncDate)));
            set
            {
                if (Nullable.Equals(LastSyncDate, value))
                {
                    return;
                }
                SetDbValue(nameof(LastSyncDate), value);
                RaisePropertyChanged(nameof(LastSyncDate));
            }
        }

        /// <summary>
        /// Read from the long column, 0 when unset.
        /// </summary>
        public long LastSyncId
        {
            get => GetDbValue(nameof(LastSyncId), 0L);
            set
            {
                if (LastSyncId == value)
                {
                    return;
                }
                SetDbValue(nameof(LastSyncId), value);
                RaisePropertyChanged(nameof(LastSyncId));
            }
        }

        /// <summary>
        /// A string map kept as indented JSON through GetValue/SetValue. Reading it when nothing is
        /// stored writes an empty JSON object as a side effect. Each read deserializes a new
        /// dictionary, so changes must go through SetDictionaryValues.
        /// </summary>
        public Dictionary<string, string> Dictionary
        {
            get
            {
                var defaultDictionary = new Dictionary<string, string>();
                var serializedData = GetValue<string>(nameof(Dictionary), null);

                if (string.IsNullOrEmpty(serializedData))
                {
                    var jsonDictionary = JsonConvert.SerializeObject(defaultDictionary, Formatting.Indented);
                    SetValue(nameof(Dictionary), jsonDictionary);
                    return defaultDictionary;
                }

                defaultDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(serializedData);
                return defaultDictionary;
            }
        }


        /// <summary>
        /// Held only in memory and compared ordinally.
        /// </summary>
        [CustomIgnore]
        public string CurrentScreen
        {
            get => _currentScreen;
            set
            {
                if (string.Equals(_currentScreen, value, StringComparison.Ordinal))
                {
                    return;
                }
                _currentScreen = value;
                RaisePropertyChanged(nameof(CurrentScreen));
            }
        }

        /// <summary>
        /// In-memory flag that starts false in each process.
        /// </summary>
        private bool _isEnabledChangeLocation;
        [CustomIgnore]
        public bool IsEnabledChangeLocation
        {
            get => _isEnabledChangeLocation;
            set
            {
                if (_isEnabledChangeLocation == value)
                    return;
                _isEnabledChangeLocation = value;
                RaisePropertyChanged(nameof(IsEnabledChangeLocation));
            }
        }
        /// <summary>
        /// Merges into the stored map: matching keys are overwritten, new keys are added, and keys
        /// absent from the input are kept. Example: stored {a:1,b:2} merged with {b:3,c:4} gives
        /// {a:1,b:3,c:4}. No key can be removed this way. The whole map is serialized again and
        /// written in one SetValue call.
        /// </summary>
        public void SetDictionaryValues(Dictionary<string, string> keyValuePairs)
        {
            var configFromDb = Dictionary;
            foreach (var keyValuePair in keyValuePairs)
            {
                if (configFromDb.ContainsKey(keyValuePair.Key))
                {
                    configFromDb[keyValuePair.Key] = keyValuePair.Value;
                    continue;
                }

                configFromDb.Add(keyValuePair.Key, keyValuePair.Value);
            }

            var serializedData = JsonConvert.SerializeObject(configFromDb, Formatting.Indented);
            SetValue(nameof(Dictionary), serializedData);
        }

        /// <summary>
        /// Read only from the config key Ekasa and never from storage, so it changes only when
        /// Config does.
        /// </summary>
        public bool IsEnabledEkasa => Config.GetDefaultValue("Ekasa", false);

        private string _modelName;
        /// <summary>
        /// Filled from the device info in the constructor and held only in memory.
        /// </summary>
        public string ModelName
        {
            get => _modelName;
            set
            {
                if (string.Equals(_modelName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _modelName = value;
                RaisePropertyChanged(nameof(ModelName));
            }
        }

        /// <summary>
        /// In-memory flag. The setter raises only on a real change.
        /// </summary>
        [CustomIgnore]
        public bool Synchronizing
        {
            get => synchronizing;
            set
            {
                if (synchronizing != value)
                {
                    synchronizing = value;
                    RaisePropertyChanged(nameof(Synchronizing));
                }
            }
        }

        public event EventHandler<SyncProgress> SynchronizationStateChanged;

        /// <summary>
        /// Invokes the handlers synchronously on the caller's thread. With no subscribers, nothing
        /// happens.
        /// </summary>
        public void RaiseSynchronizationStateChanged(SyncProgress progress)
        {
            SynchronizationStateChanged?.Invoke(this, progress);
        }

        private bool isProcessing;

        private string _currentScreen;
        private bool synchronizing;

        [CustomIgnore]
        public bool IsProcessing
        {
            get => isProcessing;
            set
            {
                if (isProcessing != value)
                {
                    isProcessing = value;
                    RaisePropertyChanged(nameof(IsProcessing));
                }
            }
        }

        /// <summary>
        /// Null until first set to true, and read as false meanwhile.
        /// </summary>
        private bool? _isOffline;

        [CustomIgnore]
        public bool IsOffline
        {
            get => _isOffline ?? false;
            // Compared through the getter, so assigning false while the field is still null
            // changes nothing and raises no notice.
            set
            {
                if (IsOffline == value)
                    return;
                if (_isOffline != value)
                {
                    _isOffline = value;
                }
                RaisePropertyChanged(nameof(IsOffline));
            }
        }

        /// <summary>
        /// Location never returns null, so this turns only on the entity's type. A placeholder sets
        /// just Id and Name.
        /// </summary>
        [CustomIgnore]
        public bool RestaurantMode => Location?.LocationType == LocationType.Restaurant;

        /// <summary>
        /// Set once by the constructor unless a caller assigns it later.
        /// </summary>
        private DateTime _startTime;
        [CustomIgnore]
        public DateTime StartTime
        {
            get => _startTime;
            set
            {
                if (DateTime.Equals(_startTime, value))
                    return;
                _startTime = value;
                RaisePropertyChanged(nameof(StartTime));
            }
        }

        /// <summary>
        /// The config default applies only while no row exists.
        /// </summary>
        public string CapacityServiceUrl
        {
            get => GetDbValue<string>(nameof(CapacityServiceUrl), Config.GetDefaultValue<string>(nameof(CapacityServiceUrl)));
            set
            {
                if (string.Equals(CapacityServiceUrl, value, StringComparison.Ordinal))
                    return;
                SetDbValue(nameof(CapacityServiceUrl), value);
                RaisePropertyChanged(nameof(CapacityServiceUrl));
            }
        }

        /// <summary>
        /// An empty string when unset. Unlike the URLs above, it has no config default.
        /// </summary>
        public string PiggyUrl
        {
            get => GetDbValue(nameof(PiggyUrl), string.Empty);
            set
            {
                if (string.Equals(PiggyUrl, value, StringComparison.Ordinal))
                    return;
                SetDbValue(nameof(PiggyUrl), value);
                RaisePropertyChanged(nameof(PiggyUrl));
            }
        }

        /// <summary>
        /// An empty string when unset, read like PiggyUrl.
        /// </summary>
        public string PiggyToken
        {
            get => GetDbValue(nameof(PiggyToken), string.Empty);
            set
            {
                if (string.Equals(PiggyToken, value, StringComparison.Ordinal))
                    return;
                SetDbValue(nameof(PiggyToken), value);
                RaisePropertyChanged(nameof(PiggyToken));
            }
        }

        /// <summary>
        /// Reads as Pos when no row exists.
        /// </summary>
        public DeviceDisplayModeEnum DeviceDisplayMode
        {
            get => (DeviceDisplayModeEnum)GetDbValue(nameof(DeviceDisplayMode), (int)DeviceDisplayModeEnum.Pos);
            set
            {
                if (DeviceDisplayMode == value)
                {
                    return;
                }
                SetDbValue(nameof(DeviceDisplayMode), (int)value);
                RaisePropertyChanged(nameof(DeviceDisplayMode));
            }
        }
        /// <summary>
        /// Same DateTime rules as LastSyncDate. The config default applies only with no row.
        /// </summary>
        public DateTime? ShiftStart
        {
            get => GetDbValue<DateTime?>(nameof(ShiftStart), Config.GetDefaultValue<DateTime?>(nameof(ShiftStart)));
            set
            {
                if (Nullable.Equals(ShiftStart, value))
                {
                    return;
                }
                SetDbValue(nameof(ShiftStart), value);
                RaisePropertyChanged(nameof(ShiftStart));
            }
        }

        /// <summary>
        /// Same DateTime rules as LastSyncDate.
        /// </summary>
        public DateTime? LoginTime
        {
            get => GetDbValue<DateTime?>(nameof(LoginTime), Config.GetDefaultValue<DateTime?>(nameof(LoginTime)));
            set
            {
                if (Nullable.Equals(LoginTime, value))
                {
                    return;
                }
                SetDbValue(nameof(LoginTime), value);
                RaisePropertyChanged(nameof(LoginTime));
            }
        }

        /// <summary>
        /// An empty string when unset. The same holds for the drawer and kitchen printer names
        /// below.
        /// </summary>
        public string ScaleDeviceName
        {
            get => GetDbValue(nameof(ScaleDeviceName), "");
            set
            {
                if (string.Equals(ScaleDeviceName, value, StringComparison.Ordinal))
                    return;
                SetDbValue(nameof(ScaleDeviceName), value);
                RaisePropertyChanged(nameof(ScaleDeviceName));
            }
        }

        public string DrawerDeviceName
        {
            get => GetDbValue(nameof(DrawerDeviceName), "");
            set
            {
                if (string.Equals(DrawerDeviceName, value, StringComparison.Ordinal))
                    return;
                SetDbValue(nameof(DrawerDeviceName), value);
                RaisePropertyChanged(nameof(DrawerDeviceName));
            }
        }

        public string KitchenPrinterDevice
        {
            get => GetDbValue(nameof(KitchenPrinterDevice), "");
            set
            {
                if (string.Equals(KitchenPrinterDevice, value, StringComparison.Ordinal))
                    return;
                SetDbValue(nameof(KitchenPrinterDevice), value);
                RaisePropertyChanged(nameof(KitchenPrinterDevice));
            }
        }

        /// <summary>
        /// The config default applies only while no row exists.
        /// </summary>
        public string MobileWebApiUrl
        {
            get => GetDbValue<string>(nameof(MobileWebApiUrl), Config.GetDefaultValue<string>(nameof(MobileWebApiUrl)));
            set
            {
                if (string.Equals(MobileWebApiUrl, value, StringComparison.Ordinal))
                {
                    return;
                }
                SetDbValue(nameof(MobileWebApiUrl), value);
                RaisePropertyChanged(nameof(MobileWebApiUrl));
            }
        }

        /// <summary>
        /// With no row, the config decides, and false is the fallback passed to it. A stored row is
        /// read from the int column.
        /// </summary>
        public bool UseSecondDeviceService
        {
            get => GetDbValue(nameof(UseSecondDeviceService), Config.GetDefaultValue(nameof(UseSecondDeviceService), false));
            set
            {
                if (UseSecondDeviceService == value)
                    return;
                SetDbValue(nameof(UseSecondDeviceService), value);
                RaisePropertyChanged(nameof(UseSecondDeviceService));
            }
        }

        /// <summary>
        /// An empty string when unset.
        /// </summary>
        public string TID
        {
            get => GetDbValue(nameof(TID), "");
            set
            {
                if (string.Equals(TID, value, StringComparison.Ordinal))
                    return;
                SetDbValue(nameof(TID), value);
                RaisePropertyChanged(nameof(TID));
            }
        }

        public bool AllowReturningFromSubgroup
        {
            get => GetDbValue(nameof(AllowReturningFromSubgroup), false);
            set
            {
                if (AllowReturningFromSubgroup == value)
                    return;
                SetDbValue(nameof(AllowReturningFromSubgroup), value);
                RaisePropertyChanged(nameof(AllowReturningFromSubgroup));
            }
        }

        /// <summary>
        /// True when no row exists, but a row with a null int column reads as false.
        /// </summary>
        public bool VolumeUpDownScanner
        {
            get => GetDbValue(nameof(VolumeUpDownScanner), true);
            set
            {
                if (VolumeUpDownScanner == value)
                    return;
                SetDbValue(nameof(VolumeUpDownScanner), value);
                RaisePropertyChanged(nameof(VolumeUpDownScanner));
            }
        }

        /// <summary>
        /// Deserializes the whole map on each call, and writes an empty one first if nothing is
        /// stored. A missing key returns defaultValue.
        /// </summary>
        public string GetDictionaryValue(string keyName, string defaultValue)
        {
            var config = Dictionary;
            return config.ContainsKey(keyName) ? config[keyName] : defaultValue;
        }

        /// <summary>
        /// Not cached, unlike the API token, so every call reads secure storage.
        /// </summary>
        public Task<string> GetPosticketDatabasePassword()
        {
            return GetSecure("Db_Password");
        }

        public Task SetPosticketDatabasePassword(string password)
        {
            return SetSecure("Db_Password", password);
        }

        /// <summary>
        /// When no row exists, this returns Guid.Empty as text, not an empty string.
        /// </summary>
        public string DeviceGuid
        {
            get => GetDbValue(nameof(DeviceGuid), Guid.Empty.ToString());
            set
            {
                if (string.Equals(DeviceGuid, value, StringComparison.Ordinal))
                    return;
                SetDbValue(nameof(DeviceGuid), value);
                RaisePropertyChanged(nameof(DeviceGuid));
            }
        }

        /// <summary>
        /// GetDbValue turns a row whose int column is null into 0, so 0 is mapped back to null
        /// here. Examples: no row gives the null default; a null column gives 0, then null; a
        /// stored 5 gives 5. A real id of 0 cannot be represented.
        /// </summary>
        public int? DefaultPriceLineId
        {
            get
            {
                var res = GetDbValue(nameof(DefaultPriceLineId), (int?)null);
                return res == 0 ? null : res;
            }
            set
            {
                if (Nullable.Equals(DefaultPriceLineId, value))
                    return;
                SetDbValue(nameof(DefaultPriceLineId), value);
                RaisePropertyChanged(nameof(DefaultPriceLineId));
            }
        }

        /// <summary>
        /// With no row, this is the member whose value is 0.
        /// </summary>
        public EftProviderType EftProviderType
        {
            get => (EftProviderType)GetDbValue(nameof(EftProviderType), 0);
            set
            {
                if (EftProviderType == value)
                    return;
                SetDbValue(nameof(EftProviderType), (int)value);
                RaisePropertyChanged(nameof(EftProviderType));
            }
        }

        /// <summary>
        /// Fully qualified to pick the Alvono enum. With no row, it is the member whose value is 0.
        /// </summary>
        public Alvono.Base.Common.Enums.FiscalizationType FiscalizationType
        {
            get => (Alvono.Base.Common.Enums.FiscalizationType)GetDbValue(nameof(FiscalizationType), 0);
            set
            {
                if (FiscalizationType == value)
                    return;
                SetDbValue(nameof(FiscalizationType), (int)value);
                RaisePropertyChanged(nameof(FiscalizationType));
            }
        }

        /// <summary>
        /// An empty string when unset.
        /// </summary>
        public string FiscalizationConfiguration
        {
            get => GetDbValue(nameof(FiscalizationConfiguration), "");
            set
            {
                if (string.Equals(FiscalizationConfiguration, value, StringComparison.Ordinal))
                    return;
                SetDbValue(nameof(FiscalizationConfiguration), value);
                RaisePropertyChanged(nameof(FiscalizationConfiguration));
            }
        }

        /// <summary>
        /// False when no row exists.
        /// </summary>
        public bool AskPrintInvoice
        {
            get => GetDbValue(nameof(AskPrintInvoice), false);
            set
            {
                if (AskPrintInvoice == value)
                    return;
                SetDbValue(nameof(AskPrintInvoice), value);
                RaisePropertyChanged(nameof(AskPrintInvoice));
            }
        }

        /// <summary>
        /// Reads as NoPrint when no row exists.
        /// </summary>
        public Alvono.Base.Common.Enums.EftReceiptMerchantCopyPrintModeEnum EftReceiptMerchantCopyPrintMode
        {
            get => (EftReceiptMerchantCopyPrintModeEnum)GetDbValue(nameof(EftReceiptMerchantCopyPrintMode), (int)EftReceiptMerchantCopyPrintModeEnum.NoPrint);
            set
            {
                if (EftReceiptMerchantCopyPrintMode == value)
                {
                    return;
                }
                SetDbValue(nameof(EftReceiptMerchantCopyPrintMode), (int)value);
                RaisePropertyChanged(nameof(EftReceiptMerchantCopyPrintMode));
            }
        }

        private bool _firstRun;
        /// <summary>
        /// Held in a field only, so it starts false in each process, whatever was stored before.
        /// </summary>
        public bool FirstRun
        {
            get => _firstRun;
            set
            {
                if (_firstRun == value)
                    return;
                _firstRun = value;
                RaisePropertyChanged(nameof(FirstRun));
            }
        }

        /// <summary>
        /// Same 0-to-null mapping as DefaultPriceLineId. The setter also announces IsProxy.
        /// </summary>
        public int? ProxyDeviceId
        {
            get
            {
                var res = GetDbValue(nameof(ProxyDeviceId), (int?)null);
                return res == 0 ? null : res;
            }
            set
            {
                if (Nullable.Equals(ProxyDeviceId, value))
                    return;
                SetDbValue(nameof(ProxyDeviceId), value);
                RaisePropertyChanged(nameof(IsProxy));
                RaisePropertyChanged(nameof(ProxyDeviceId));
            }
        }

        /// <summary>
        /// An empty string when unset, like the business id below.
        /// </summary>
        public string CountryISOCode
        {
            get => GetDbValue(nameof(CountryISOCode), "");
            set
            {
                if (string.Equals(CountryISOCode, value, StringComparison.Ordinal))
                    return;
                SetDbValue(nameof(CountryISOCode), value);
                RaisePropertyChanged(nameof(CountryISOCode));
            }
        }

        public string CompanyBusinessId
        {
            get => GetDbValue(nameof(CompanyBusinessId), "");
            set
            {
                if (string.Equals(CompanyBusinessId, value, StringComparison.Ordinal))
                    return;
                SetDbValue(nameof(CompanyBusinessId), value);
                RaisePropertyChanged(nameof(CompanyBusinessId));
            }
        }

        /// <summary>
        /// False when no row exists. The same default holds for the two ask-flags that follow.
        /// </summary>
        public bool AskRemarkOnHold
        {
            get => GetDbValue(nameof(AskRemarkOnHold), false);
            set
            {
                if (AskRemarkOnHold == value)
                    return;
                SetDbValue(nameof(AskRemarkOnHold), value);
                RaisePropertyChanged(nameof(AskRemarkOnHold));
            }
        }

        public bool AskMergeOnHold
        {
            get => GetDbValue(nameof(AskMergeOnHold), false);
            set
            {
                if (AskMergeOnHold == value)
                    return;
                SetDbValue(nameof(AskMergeOnHold), value);
                RaisePropertyChanged(nameof(AskMergeOnHold));
            }
        }

        public bool AskCustomerInfo
        {
            get => GetDbValue(nameof(AskCustomerInfo), false);
            set
            {
                if (AskCustomerInfo == value)
                    return;
                SetDbValue(nameof(AskCustomerInfo), value);
                RaisePropertyChanged(nameof(AskCustomerInfo));
            }
        }

        /// <summary>
        /// Reads as Options when no row exists.
        /// </summary>
        public ReceiptPrintingMode ReceiptPrintingMode
        {
            get => (ReceiptPrintingMode)GetDbValue(nameof(ReceiptPrintingMode), (int)ReceiptPrintingMode.Options);
            set
            {
                if (ReceiptPrintingMode == value)
                    return;
                SetDbValue(nameof(ReceiptPrintingMode), (int)value);
                RaisePropertyChanged(nameof(ReceiptPrintingMode));
            }
        }

        /// <summary>
        /// False when no row exists.
        /// </summary>
        public bool IsBtnPrintReceiptBehavior
        {
            get => GetDbValue(nameof(IsBtnPrintReceiptBehavior), false);
            set
            {
                if (IsBtnPrintReceiptBehavior == value)
                    return;
                SetDbValue(nameof(IsBtnPrintReceiptBehavior), value);
                RaisePropertyChanged(nameof(IsBtnPrintReceiptBehavior));
            }
        }

        /// <summary>
        /// A lifted comparison of int? with int. It is true only when a proxy id is set and equals
        /// DeviceId, for example 7 and 7. An unset proxy is null and gives false.
        /// </summary>
        public bool IsProxy => ProxyDeviceId == DeviceId;

        /// <summary>
        /// Read straight from Config on each access. The Config setter announces it.
        /// </summary>
        public SolutionConfig SolutionConfig => Config.SolutionConfig;

        /// <summary>The company's payment types as the sync imported them, in their menu order.</summary>
        public BackofficeSettings Backoffice => new BackofficeSettings
        {
            PaymentTypes = _paymentTypeRepository.GetAll(p => p.IsActive).OrderBy(p => p.MenuOrder)
                .Select(p => new Alvono.SaleModel.PaymentType(p.Id, p.Name, p.Category, _localizer.Translate, canCombine: p.CanCombine, canRefund: p.CanRefund))
                .ToList()
        };

        /// <summary>
        /// Null only with no row. A null int column reads as 0, because no 0-to-null mapping
        /// applies here.
        /// </summary>
        public int? ExternalPrinterId
        {
            get => GetDbValue<int?>(nameof(ExternalPrinterId), null);
            set
            {
                if (Nullable.Equals(ExternalPrinterId, value))
                    return;
                SetDbValue(nameof(ExternalPrinterId), value);
                RaisePropertyChanged(nameof(ExternalPrinterId));
            }
        }

        /// <summary>
        /// Same nullable rules as ExternalPrinterId.
        /// </summary>
        public int? SaleChannelId
        {
            get => GetDbValue<int?>(nameof(SaleChannelId), null);
            set
            {
                if (Nullable.Equals(SaleChannelId, value))
                    return;
                SetDbValue(nameof(SaleChannelId), value);
                RaisePropertyChanged(nameof(SaleChannelId));
            }
        }

        /// <summary>
        /// Same nullable rules as ExternalPrinterId.
        /// </summary>
        public int? DefaultUserId
        {
            get => GetDbValue<int?>(nameof(DefaultUserId), null);
            set
            {
                if (Nullable.Equals(DefaultUserId, value))
                    return;
                SetDbValue(nameof(DefaultUserId), value);
                RaisePropertyChanged(nameof(DefaultUserId));
            }
        }

        /// <summary>
        /// Reads as None when no row exists.
        /// </summary>
        public BrandEnum CompanyBrand
        {
            get => (BrandEnum)GetDbValue(nameof(CompanyBrand), (int)BrandEnum.None);
            set
            {
                if (CompanyBrand == value)
                    return;
                SetDbValue(nameof(CompanyBrand), (int)value);
                RaisePropertyChanged(nameof(CompanyBrand));
            }
        }

        /// <summary>
        /// False when no row exists.
        /// </summary>
        public bool IsEnabled
        {
            get => GetDbValue(nameof(IsEnabled), false);
            set
            {
                if (IsEnabled == value)
                    return;
                SetDbValue(nameof(IsEnabled), value);
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        /// <summary>
        /// Drives IsAirportMode and FallbackPriceLine, so the setter announces both before itself.
        /// </summary>
        public string AirportCode
        {
            get => GetDbValue(nameof(AirportCode), string.Empty);
            set
            {
                if (string.Equals(AirportCode, value, StringComparison.Ordinal))
                    return;
                SetDbValue(nameof(AirportCode), value);
                RaisePropertyChanged(nameof(IsAirportMode));
                RaisePropertyChanged(nameof(FallbackPriceLine));
                RaisePropertyChanged(nameof(AirportCode));
            }
        }

        /// <summary>
        /// True for any non-empty code, including whitespace.
        /// </summary>
        public bool IsAirportMode => !string.IsNullOrEmpty(AirportCode);

        /// <summary>
        /// The exact inverse of IsAirportMode, so it is true while no airport code is set.
        /// </summary>
        public bool FallbackPriceLine => !IsAirportMode;

        /// <summary>
        /// Unlike DefaultPriceLineId, there is no 0-to-null mapping, so a row with a null column
        /// reads as 0. PriceLineNeu behaves the same.
        /// </summary>
        public int? PriceLineEu
        {
            get => GetDbValue<int?>(nameof(PriceLineEu), null);
            set
            {
                if (Nullable.Equals(PriceLineEu, value))
                    return;
                SetDbValue(nameof(PriceLineEu), value);
                RaisePropertyChanged(nameof(PriceLineEu));
            }
        }

        public int? PriceLineNeu
        {
            get => GetDbValue<int?>(nameof(PriceLineNeu), null);
            set
            {
                if (Nullable.Equals(PriceLineNeu, value))
                    return;
                SetDbValue(nameof(PriceLineNeu), value);
                RaisePropertyChanged(nameof(PriceLineNeu));
            }
        }

        /// <summary>
        /// False when no row exists.
        /// </summary>
        public bool GroupSaleLines
        {
            get => GetDbValue(nameof(GroupSaleLines), false);
            set
            {
                if (GroupSaleLines == value)
                    return;
                SetDbValue(nameof(GroupSaleLines), value);
                RaisePropertyChanged(nameof(GroupSaleLines));
            }
        }

        /// <summary>
        /// Reads as OnlyCashierAccess when no row exists.
        /// </summary>
        public CashcountModeEnum CashcountMode
        {
            get => (CashcountModeEnum)GetDbValue(nameof(CashcountMode), (int)CashcountModeEnum.OnlyCashierAccess);
            set
            {
                if (CashcountMode == value)
                {
                    return;
                }
                SetDbValue(nameof(CashcountMode), (int)value);
                RaisePropertyChanged(nameof(CashcountMode));
            }
        }

        /// <summary>
        /// Reads as OnlyPrimaryUser when no row exists.
        /// </summary>
        public MultiSignOnEnum MultiSignOn
        {
            get => (MultiSignOnEnum)GetDbValue(nameof(MultiSignOn), (int)MultiSignOnEnum.OnlyPrimaryUser);
            set
            {
                if (MultiSignOn == value)
                {
                    return;
                }
                SetDbValue(nameof(MultiSignOn), (int)value);
                RaisePropertyChanged(nameof(MultiSignOn));
            }
        }

        /// <summary>
        /// False when no row exists.
        /// </summary>
        public bool AllowCashcountOverview
        {
            get => GetDbValue(nameof(AllowCashcountOverview), false);
            set
            {
                if (AllowCashcountOverview == value)
                    return;
                SetDbValue(nameof(AllowCashcountOverview), value);
                RaisePropertyChanged(nameof(AllowCashcountOverview));
            }
        }

        /// <summary>
        /// Stored under the enum type's name, not the property name. The getter and setter must
        /// keep the same key, or stored values stop being read.
        /// </summary>
        public EnforceEnterAmountEnum EnforceEnterAmount
        {
            get => (EnforceEnterAmountEnum)GetDbValue(nameof(EnforceEnterAmountEnum), (int)EnforceEnterAmountEnum.NeedsToBeFilled);
            set
            {
                if (EnforceEnterAmount == value)
                    return;
                SetDbValue(nameof(EnforceEnterAmountEnum), (int)value);
                RaisePropertyChanged(nameof(EnforceEnterAmount));
            }
        }

        /// <summary>
        /// Read from the decimal column. Equals compares the boxed decimals by value, so 1.0m and
        /// 1.00m count as equal and nothing is written.
        /// </summary>
        public decimal AllowedDifference
        {
            get => GetDbValue(nameof(AllowedDifference), 0m);
            set
            {
                if (Equals(AllowedDifference, value))
                    return;
                SetDbValue(nameof(AllowedDifference), value);
                RaisePropertyChanged(nameof(AllowedDifference));
            }
        }

        /// <summary>
        /// False when no row exists.
        /// </summary>
        public bool PrintCashcountReport
        {
            get => GetDbValue(nameof(PrintCashcountReport), false);
            set
            {
                if (PrintCashcountReport == value)
                    return;
                SetDbValue(nameof(PrintCashcountReport), value);
                RaisePropertyChanged(nameof(PrintCashcountReport));
            }
        }

        /// <summary>
        /// Reads as NumericFields when no row exists.
        /// </summary>
        public CashcountEntryEnum CashcountEntry
        {
            get => (CashcountEntryEnum)GetDbValue(nameof(CashcountEntry), (int)CashcountEntryEnum.NumericFields);
            set
            {
                if (CashcountEntry == value)
                    return;
                SetDbValue(nameof(CashcountEntry), (int)value);
                RaisePropertyChanged(nameof(CashcountEntry));
            }
        }

        /// <summary>
        /// An empty string when unset, paired with SecondScreenImageFileName.
        /// </summary>
        public string SecondScreenImageStoreItemId
        {
            get => GetDbValue(nameof(SecondScreenImageStoreItemId), string.Empty);
            set
            {
                if (string.Equals(SecondScreenImageStoreItemId, value, StringComparison.Ordinal))
                    return;
                SetDbValue(nameof(SecondScreenImageStoreItemId), value);
                RaisePropertyChanged(nameof(SecondScreenImageStoreItemId)); ;
            }
        }

        public string SecondScreenImageFileName
        {
            get => GetDbValue(nameof(SecondScreenImageFileName), string.Empty);
            set
            {
                if (string.Equals(SecondScreenImageFileName, value, StringComparison.Ordinal))
                    return;
                SetDbValue(nameof(SecondScreenImageFileName), value);
                RaisePropertyChanged(nameof(SecondScreenImageFileName));
            }
        }


        /// <summary>
        /// True only while no row exists. A row with a null int column reads as false.
        /// </summary>
        public bool UseVat
        {
            get => GetDbValue(nameof(UseVat), true);
            set
            {
                if (UseVat == value)
                    return;
                SetDbValue(nameof(UseVat), value);
                RaisePropertyChanged(nameof(UseVat));
            }
        }

        /// <summary>
        /// True while no row exists, with the same int-column rule as UseVat.
        /// </summary>
        public bool CashcountSignOnReport
        {
            get => GetDbValue(nameof(CashcountSignOnReport), true);
            set
            {
                if (CashcountSignOnReport == value)
                    return;
                SetDbValue(nameof(CashcountSignOnReport), value);
                RaisePropertyChanged(nameof(CashcountSignOnReport));
            }
        }

        /// <summary>
        /// Null when unset. TileColumns behaves the same.
        /// </summary>
        public int? TileRows
        {
            get => GetDbValue<int?>(nameof(TileRows), null);
            set
            {
                if (Nullable.Equals(TileRows, value))
                    return;
                SetDbValue(nameof(TileRows), value);
                RaisePropertyChanged(nameof(TileRows));
            }
        }

        public int? TileColumns
        {
            get => GetDbValue<int?>(nameof(TileColumns), null);
            set
            {
                if (Nullable.Equals(TileColumns, value))
                    return;
                SetDbValue(nameof(TileColumns), value);
                RaisePropertyChanged(nameof(TileColumns));
            }
        }

        private PaymentInfo _paymentInfo;

        /// <summary>
        /// Held only in memory and compared with Equals, so a new instance with equal content may
        /// still count as a change.
        /// </summary>
        [CustomIgnore]
        public PaymentInfo PaymentInfo
        {
            get => _paymentInfo;
            set
            {
                if (Equals(_paymentInfo, value))
                    return;
                _paymentInfo = value;
                RaisePropertyChanged(nameof(PaymentInfo));
            }
        }

        /// <summary>
        /// False when no row exists.
        /// </summary>
        public bool IsDetailedLogEnabled
        {
            get => GetDbValue(nameof(IsDetailedLogEnabled), false);
            set
            {
                if (IsDetailedLogEnabled == value)
                    return;
                SetDbValue(nameof(IsDetailedLogEnabled), value);
                RaisePropertyChanged(nameof(IsDetailedLogEnabled));
            }
        }

        /// <summary>
        /// False when no row exists.
        /// </summary>
        public bool IsTagMenuTagAssociationRestricted
        {
            get => GetDbValue(nameof(IsTagMenuTagAssociationRestricted), false);
            set
            {
                if (IsTagMenuTagAssociationRestricted == value)
                    return;
                SetDbValue(nameof(IsTagMenuTagAssociationRestricted), value);
                RaisePropertyChanged(nameof(IsTagMenuTagAssociationRestricted));
            }
        }

        /// <summary>
        /// An empty string when unset.
        /// </summary>
        public string LastVersion
        {
            get => GetDbValue(nameof(LastVersion), string.Empty);
            set
            {
                if (string.Equals(LastVersion, value, StringComparison.Ordinal))
                    return;
                SetDbValue(nameof(LastVersion), value);
                RaisePropertyChanged(nameof(LastVersion));
            }
        }

        /// <summary>
        /// Settings - Devices tab.
        /// If there are more than 1 devices connected to 1 printer how should we print kitchens?
        /// </summary>
        public KitchenPolicyEnum KitchenPolicy
        {
            // Reads as PrintToAll when no row exists.
            get => (KitchenPolicyEnum)GetDbValue(nameof(KitchenPolicy), (int)KitchenPolicyEnum.PrintToAll);
            set
            {
                if (KitchenPolicy == value)
                    return;
                SetDbValue(nameof(KitchenPolicy), (int)value);
                RaisePropertyChanged(nameof(KitchenPolicy));
            }
        }

        /// <summary>
        /// The platform-dependent default applies only with no row: 14 on Android, 16 elsewhere.
        /// </summary>
        public int TilesFontSize
        {
            get => GetDbValue(nameof(TilesFontSize), Device.RuntimePlatform == Device.Android ? 14 : 16);
            set
            {
                if (TilesFontSize == value)
                    return;
                SetDbValue(nameof(TilesFontSize), value);
                RaisePropertyChanged(nameof(TilesFontSize));
            }
        }

        /// <summary>
        /// Reads 30 when no row exists.
        /// </summary>
        public int ReceiptRatio
        {
            get => GetDbValue(nameof(ReceiptRatio), 30);
            set
            {
                if (ReceiptRatio == value)
                    return;
                SetDbValue(nameof(ReceiptRatio), value);
                RaisePropertyChanged(nameof(ReceiptRatio));
            }
        }

        /// <summary>
        /// A JSON list in the string column. Each read deserializes a new list and replaces null
        /// Name values with empty strings, so edits to the returned list persist only when assigned
        /// back.
        /// </summary>
        public List<DeviceEftProvider> EftProviders
        {
            get
            {
                var eftProvidersJson = GetDbValue(nameof(EftProviders), string.Empty);
                if (string.IsNullOrEmpty(eftProvidersJson))
                    return new List<DeviceEftProvider>();
                var eftProvders = JsonConvert.DeserializeObject<List<DeviceEftProvider>>(eftProvidersJson);
                foreach (var x in eftProvders)
                {
                    if (x.Name == null)
                        x.Name = string.Empty;
                }

                return eftProvders;
            }
            // A null assignment is stored as an empty JSON array, so this setter never stores a
            // null list.
            set
            {
                if (Equals(EftProviders, value))
                    return;
                var eftProvidersJson =
                    JsonConvert.SerializeObject(value == null ? new List<DeviceEftProvider>() : value);
                SetDbValue(nameof(EftProviders), eftProvidersJson);
                RaisePropertyChanged(nameof(EftProviders));
            }
        }

        private bool _isReceiptExpanded;

        /// <summary>
        /// Held only in memory and starts false in each process.
        /// </summary>
        [CustomIgnore]
        public bool IsReceiptExpanded
        {
            get => _isReceiptExpanded;
            set
            {
                if (_isReceiptExpanded == value)
                    return;
                _isReceiptExpanded = value;
                RaisePropertyChanged(nameof(IsReceiptExpanded));
            }
        }

        private bool _printKitchenRemarkArea;

        /// <summary>
        /// Held only in memory, not among the stored settings.
        /// </summary>
        [CustomIgnore]
        public bool PrintKitchenRemarkArea
        {
            get => _printKitchenRemarkArea;
            set
            {
                if (_printKitchenRemarkArea == value)
                    return;
                _printKitchenRemarkArea = value;
                RaisePropertyChanged(nameof(PrintKitchenRemarkArea));
            }
        }

        /// <summary>
        /// Reads 1 when no row exists.
        /// </summary>
        public int KitchenReceiptCount
        {
            get => GetDbValue<int>(nameof(KitchenReceiptCount), 1);
            set
            {
                if (KitchenReceiptCount == value)
                    return;
                SetDbValue(nameof(KitchenReceiptCount), value);
                RaisePropertyChanged(nameof(KitchenReceiptCount));
            }
        }

        /// <summary>
        /// Reads as QRCode when no row exists.
        /// </summary>
        public Alvono.Base.Base.Enums.ReceiptBarcodeEnum ReceiptBarcodeMode
        {
            get => (Alvono.Base.Base.Enums.ReceiptBarcodeEnum)GetDbValue(nameof(ReceiptBarcodeMode), (int)Alvono.Base.Base.Enums.ReceiptBarcodeEnum.QRCode);
            set
            {
                if (ReceiptBarcodeMode == value)
                    return;
                SetDbValue(nameof(ReceiptBarcodeMode), (int)value);
                RaisePropertyChanged(nameof(ReceiptBarcodeMode));
            }
        }

        /// <summary>
        /// An empty string when unset, paired with BocaTemplateFileName.
        /// </summary>
        public string BocaTemplateFileStoreItemId
        {
            get => GetDbValue(nameof(BocaTemplateFileStoreItemId), string.Empty);
            set
            {
                if (string.Equals(BocaTemplateFileStoreItemId, value, StringComparison.Ordinal))
                    return;
                SetDbValue(nameof(BocaTemplateFileStoreItemId), value);
                RaisePropertyChanged(nameof(BocaTemplateFileStoreItemId)); ;
            }
        }

        public string BocaTemplateFileName
        {
            get => GetDbValue(nameof(BocaTemplateFileName), string.Empty);
            set
            {
                if (string.Equals(BocaTemplateFileName, value, StringComparison.Ordinal))
                    return;
                SetDbValue(nameof(BocaTemplateFileName), value);
                RaisePropertyChanged(nameof(BocaTemplateFileName));
            }
        }

        /// <summary>
        /// False when no row exists.
        /// </summary>
        public bool UseLocalParking
        {
            get => GetDbValue(nameof(UseLocalParking), false);
            set
            {
                if (UseLocalParking == value)
                    return;
                SetDbValue(nameof(UseLocalParking), value);
                RaisePropertyChanged(nameof(UseLocalParking));
            }
        }

        /// <summary>
        /// Reads as OnlyForKitchenReceipt when no row exists.
        /// </summary>
        public OrderNumberPrintingEnum OrderNumberPrinting
        {
            get => (OrderNumberPrintingEnum)GetDbValue(nameof(OrderNumberPrinting), (int)OrderNumberPrintingEnum.OnlyForKitchenReceipt);
            set
            {
                if (OrderNumberPrinting == value)
                    return;
                SetDbValue(nameof(OrderNumberPrinting), (int)value);
                RaisePropertyChanged(nameof(OrderNumberPrinting));
            }
        }

        private bool _deactivated;
        /// <summary>
        /// Held in a field only, so it starts false in each process.
        /// </summary>
        public bool Deactivated
        {
            get => _deactivated;
            set
            {
                if (_deactivated == value)
                    return;
                _deactivated = value;
                RaisePropertyChanged(nameof(Deactivated));
            }
        }

        private bool _isCashDrawerEnabled;
        /// <summary>
        /// Held in a field only, so it starts false in each process.
        /// </summary>
        public bool IsCashDrawerEnabled
        {
            get => _isCashDrawerEnabled;
            set
            {
                if (_isCashDrawerEnabled == value)
                    return;
                _isCashDrawerEnabled = value;
                RaisePropertyChanged(nameof(IsCashDrawerEnabled));
            }
        }

        /// <summary>
        /// Explicit interface member that hands the call to BaseSettings, so callers through
        /// IGlobalState and through the base type run the same save.
        /// </summary>
        Task IGlobalState.SaveSettingsAsync()
        {
            return base.SaveSettingsAsync();
        }

    }
}
