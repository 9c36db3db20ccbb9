// Stand-in for Unity Localization (locales, the selected locale kept in PlayerPrefs "selected-locale", string tables) and the Addressables operation handle it returns.
// Locales are read from <dataPath>/Localization/Locales.txt (one code per line, in the order of the locale list; "en" when absent);
// a string table from <dataPath>/Localization/<table>_<code>.json (<code>.json for the default table), a JSON object of key -> text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    /// <summary>
    /// Every handle here is finished and succeeded when it is made, a Completed handler runs at
    /// once inside the add, and removing one does nothing. Addressables handles can still be
    /// running when returned, and a default handle there reports IsValid as false.
    /// </summary>
    public struct AsyncOperationHandle
    {
        readonly object m_Result;
        internal AsyncOperationHandle(object result) { m_Result = result; }
        public object Result => m_Result;
        public bool IsDone => true;
        public bool IsValid() => true;
        public float PercentComplete => 1f;
        public AsyncOperationStatus Status => AsyncOperationStatus.Succeeded;
        public Exception OperationException => null;
        public object WaitForCompletion() => m_Result;
        public event Action<AsyncOperationHandle> Completed { add => value?.Invoke(this); remove { } }
    }

    public struct AsyncOperationHandle<TObject>
    {
        readonly TObject m_Result;
        internal AsyncOperationHandle(TObject result) { m_Result = result; }
        public TObject Result => m_Result;
        public bool IsDone => true;
        public bool IsValid() => true;
        public float PercentComplete => 1f;
        public AsyncOperationStatus Status => AsyncOperationStatus.Succeeded;
        public TObject WaitForCompletion() => m_Result;
        public event Action<AsyncOperationHandle<TObject>> Completed { add => value?.Invoke(this); remove { } }
        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle) => new AsyncOperationHandle(handle.m_Result);
    }
}

namespace UnityEngine.Localization
{
    [Serializable]
    public struct LocaleIdentifier : IEquatable<LocaleIdentifier>
    {
        [SerializeField] string m_Code;
        public LocaleIdentifier(string code) { m_Code = code; }
        public LocaleIdentifier(CultureInfo culture) { m_Code = culture?.Name; }
        public string Code => m_Code;
        public CultureInfo CultureInfo
        {
            get
            {
                try { return string.IsNullOrEmpty(m_Code) ? CultureInfo.InvariantCulture : CultureInfo.GetCultureInfo(m_Code); }
                catch (CultureNotFoundException) { return CultureInfo.InvariantCulture; }
            }
        }
        public bool Equals(LocaleIdentifier other) => string.Equals(m_Code, other.m_Code, StringComparison.OrdinalIgnoreCase);
        public override bool Equals(object obj) => obj is LocaleIdentifier o && Equals(o);
        public override int GetHashCode() => (m_Code ?? "").ToLowerInvariant().GetHashCode();
        public override string ToString() => CultureInfo.EnglishName + "(" + m_Code + ")";
        public static implicit operator LocaleIdentifier(string code) => new LocaleIdentifier(code);
    }

    public class Locale : ScriptableObject
    {
        [SerializeField] LocaleIdentifier m_Identifier;
        public LocaleIdentifier Identifier { get => m_Identifier; set => m_Identifier = value; }
        public string LocaleName { get => name; set => name = value; }
        public ushort SortOrder;

        public static Locale CreateLocale(string code)
        {
            var locale = CreateInstance<Locale>();
            locale.m_Identifier = new LocaleIdentifier(code);
            locale.name = locale.m_Identifier.ToString();
            return locale;
        }

        public override string ToString() => name;
    }

    [Serializable]
    public class LocalizedStringTable
    {
        [SerializeField] string m_TableReference;
        event LocalizedStringTable.ChangeHandler m_TableChanged;
        public delegate void ChangeHandler(StringTable value);

        public LocalizedStringTable() { }
        public LocalizedStringTable(string tableReference) { m_TableReference = tableReference; }
        public string TableReference { get => m_TableReference; set => m_TableReference = value; }
        public bool IsEmpty => string.IsNullOrEmpty(m_TableReference);

        public event ChangeHandler TableChanged
        {
            add
            {
                if (m_TableChanged == null) LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged;
                m_TableChanged += value;
                value(GetTable());
            }
            remove
            {
                m_TableChanged -= value;
                if (m_TableChanged == null) LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
            }
        }

        void OnLocaleChanged(Locale locale) => m_TableChanged?.Invoke(GetTable());
        public StringTable GetTable() => LocalizationSettings.StringDatabase.GetTable(m_TableReference);
        public AsyncOperationHandle<StringTable> GetTableAsync() => new AsyncOperationHandle<StringTable>(GetTable());
    }

    [Serializable]
    public class LocalizedString
    {
        public string TableReference;
        public string TableEntryReference;
        /// <summary>
        /// The handler runs at once with the current text, but this stub never listens for
        /// SelectedLocaleChanged, so handlers run again only through RefreshString. The package's
        /// LocalizedString calls its handlers again whenever the selected locale changes.
        /// </summary>
        public event UnityAction<string> StringChanged { add { m_Changed += value; value(GetLocalizedString()); } remove => m_Changed -= value; }
        UnityAction<string> m_Changed;
        public LocalizedString() { }
        public LocalizedString(string table, string entry) { TableReference = table; TableEntryReference = entry; }
        public bool IsEmpty => string.IsNullOrEmpty(TableEntryReference);
        public string GetLocalizedString() => LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, TableEntryReference);
        public bool RefreshString() { if (m_Changed == null) return false; m_Changed(GetLocalizedString()); return true; }
    }
}

namespace UnityEngine.Localization.Tables
{
    public class SharedTableData : ScriptableObject
    {
        readonly Dictionary<string, long> m_Ids = new Dictionary<string, long>();
        readonly List<string> m_Keys = new List<string>();
        public string TableCollectionName;
        public IReadOnlyList<string> Keys => m_Keys;

        public long GetId(string key)
        {
            if (key != null && m_Ids.TryGetValue(key, out var id)) return id;
            return 0;
        }

        public string GetKey(long id) => id > 0 && id <= m_Keys.Count ? m_Keys[(int)id - 1] : null;

        /// <summary>
        /// Ids here count up from 1 in the order keys are added, which is why GetKey reads m_Keys
        /// at id - 1 and why 0 can stand for "no key". The package gives keys generated ids
        /// instead, so code should not rely on these small values.
        /// </summary>
        public long AddKey(string key)
        {
            long id = GetId(key);
            if (id != 0) return id;
            m_Keys.Add(key);
            return m_Ids[key] = m_Keys.Count;
        }
    }

    public class StringTableEntry
    {
        readonly StringTable m_Table;
        internal StringTableEntry(StringTable table, long keyId, string value) { m_Table = table; KeyId = keyId; Value = value; }
        public long KeyId { get; }
        public string Key => m_Table.SharedData?.GetKey(KeyId);
        public string Value { get; set; }
        public string LocalizedValue => Value;
        public StringTable Table => m_Table;
        public string GetLocalizedString() => Value;
        public string GetLocalizedString(params object[] args) => Value == null || args == null || args.Length == 0 ? Value : string.Format(Value, args);
    }

    public class StringTable : ScriptableObject
    {
        readonly Dictionary<long, StringTableEntry> m_Entries = new Dictionary<long, StringTableEntry>();
        public SharedTableData SharedData { get; set; }
        public LocaleIdentifier LocaleIdentifier { get; set; }
        public string TableCollectionName => SharedData != null ? SharedData.TableCollectionName : null;
        public IReadOnlyCollection<StringTableEntry> Values => m_Entries.Values;

        public StringTableEntry GetEntry(long keyId) => m_Entries.TryGetValue(keyId, out var e) ? e : null;
        public StringTableEntry GetEntry(string key) => SharedData == null ? null : GetEntry(SharedData.GetId(key));

        public StringTableEntry AddEntry(string key, string localized)
        {
            SharedData ??= CreateInstance<SharedTableData>();
            long id = SharedData.AddKey(key);
            return m_Entries[id] = new StringTableEntry(this, id, localized);
        }
    }
}

namespace UnityEngine.Localization.Settings
{
    public class LocalesProvider
    {
        readonly List<Locale> m_Locales = new List<Locale>();
        public List<Locale> Locales => m_Locales;
        public Locale GetLocale(LocaleIdentifier id) => m_Locales.FirstOrDefault(l => l.Identifier.Equals(id));
        public Locale GetLocale(string code) => GetLocale(new LocaleIdentifier(code));
        public void AddLocale(Locale locale) { if (!m_Locales.Contains(locale)) m_Locales.Add(locale); }
    }

    public class LocalizedStringDatabase
    {
        readonly Dictionary<string, StringTable> m_Tables = new Dictionary<string, StringTable>();
        public string DefaultTable = "";

        public StringTable GetTable(string tableReference, Locale locale = null)
        {
            locale ??= LocalizationSettings.SelectedLocale;
            string table = string.IsNullOrEmpty(tableReference) ? DefaultTable : tableReference;
            string code = locale != null ? locale.Identifier.Code : "";
            string cacheKey = string.IsNullOrEmpty(table) ? code : table + "_" + code;
            if (m_Tables.TryGetValue(cacheKey, out var cached)) return cached;
            var st = ScriptableObject.CreateInstance<StringTable>();
            st.name = cacheKey;
            st.LocaleIdentifier = new LocaleIdentifier(code);
            st.SharedData = ScriptableObject.CreateInstance<SharedTableData>();
            st.SharedData.TableCollectionName = table;
            // Tables come from JSON files here rather than from Addressables as in the package.
            // Table "Menu" with locale "fr" gives cache key "Menu_fr" and file Menu_fr.json, while
            // the default empty table gives "fr.json". Each key is read once and then kept, so
            // later edits to the file are not seen, and a missing file leaves an empty table
            // cached.
            string file = Path.Combine(Application.dataPath, "Localization", cacheKey + ".json");
            if (File.Exists(file))
                foreach (var kv in JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)))
                    st.AddEntry(kv.Key, kv.Value);
            return m_Tables[cacheKey] = st;
        }

        public AsyncOperationHandle<StringTable> GetTableAsync(string tableReference, Locale locale = null) => new AsyncOperationHandle<StringTable>(GetTable(tableReference, locale));

        public string GetLocalizedString(string tableReference, string tableEntryReference, Locale locale = null)
        {
            var entry = GetTable(tableReference, locale).GetEntry(tableEntryReference);
            return entry != null ? entry.GetLocalizedString() : "No translation found for '" + tableEntryReference + "' in " + tableReference;
        }

        public string GetLocalizedString(string tableEntryReference) => GetLocalizedString(DefaultTable, tableEntryReference);
    }

    public static class LocalizationSettings
    {
        const string PrefKey = "selected-locale";
        static LocalesProvider s_Locales;
        static Locale s_Selected;
        static readonly LocalizedStringDatabase s_StringDatabase = new LocalizedStringDatabase();

        public static event Action<Locale> SelectedLocaleChanged;

        public static LocalesProvider AvailableLocales
        {
            get
            {
                if (s_Locales != null) return s_Locales;
                s_Locales = new LocalesProvider();
                string file = Path.Combine(Application.dataPath, "Localization", "Locales.txt");
                var codes = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0).ToArray() : new[] { "en" };
                foreach (var code in codes) s_Locales.AddLocale(Locale.CreateLocale(code));
                return s_Locales;
            }
        }

        public static LocalizedStringDatabase StringDatabase => s_StringDatabase;

        // The saved choice first, then the system language, then the first locale. As the player-prefs selector does once
        // initialization is done (a frame later), the selected locale is saved.
        public static Locale SelectedLocale
        {
            get
            {
                if (s_Selected != null) return s_Selected;
                var locales = AvailableLocales;
                if (PlayerPrefs.HasKey(PrefKey)) s_Selected = locales.GetLocale(PlayerPrefs.GetString(PrefKey));
                s_Selected ??= locales.GetLocale(CultureInfo.CurrentUICulture.Name) ?? locales.GetLocale(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
                s_Selected ??= locales.Locales.FirstOrDefault();
                Engine.pendingOps.Add(new AsyncOperation { onActivate = () => { if (s_Selected != null) PlayerPrefs.SetString(PrefKey, s_Selected.Identifier.Code); } });
                return s_Selected;
            }
            set
            {
                if (value == s_Selected) return;
                s_Selected = value;
                if (value != null) PlayerPrefs.SetString(PrefKey, value.Identifier.Code);
                SelectedLocaleChanged?.Invoke(value);
            }
        }

        public static AsyncOperationHandle<Locale> SelectedLocaleAsync => new AsyncOperationHandle<Locale>(SelectedLocale);
    }
}

namespace UnityEngine.Localization.Components
{
    public class LocalizeStringEvent : MonoBehaviour
    {
        [Serializable] public class StringUnityEvent : UnityEvent<string> { }

        [SerializeField] LocalizedString m_StringReference = new LocalizedString();
        [SerializeField] StringUnityEvent m_UpdateString = new StringUnityEvent();
        public LocalizedString StringReference { get => m_StringReference; set { m_StringReference = value; RefreshString(); } }
        public StringUnityEvent OnUpdateString { get => m_UpdateString; set => m_UpdateString = value; }

        void OnEnable() { LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged; RefreshString(); }
        void OnDisable() => LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
        void OnLocaleChanged(Locale locale) => RefreshString();

        public void RefreshString()
        {
            if (m_StringReference == null || m_StringReference.IsEmpty) return;
            m_UpdateString.Invoke(m_StringReference.GetLocalizedString());
        }

        public void SetTable(string tableReference) { m_StringReference.TableReference = tableReference; RefreshString(); }
        public void SetEntry(string entryName) { m_StringReference.TableEntryReference = entryName; RefreshString(); }
    }
}
