// Stand-in for Unity's Localization package: locales, the selected locale and localized strings
// read from string tables, one JSON file a table and locale (Resources/Localization/<code>/<table>.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine.Localization
{
    [Serializable]
    public struct LocaleIdentifier
    {
        [SerializeField] private string m_Code;
        public LocaleIdentifier(string code) { m_Code = code; }
        public string Code => m_Code;
        public override string ToString() => m_Code;
    }

    public class Locale : ScriptableObject
    {
        [SerializeField] private LocaleIdentifier m_Identifier;
        public LocaleIdentifier Identifier { get => m_Identifier; set => m_Identifier = value; }
        public string LocaleName => name;

        public static Locale CreateLocale(string code)
        {
            var locale = CreateInstance<Locale>();
            locale.m_Identifier = new LocaleIdentifier(code);
            locale.name = code;
            return locale;
        }

        public override string ToString() => Identifier.Code;
    }

    [Serializable]
    public class LocalizedString
    {
        private static readonly Dictionary<string, Dictionary<string, string>> Tables = new Dictionary<string, Dictionary<string, string>>();

        [SerializeField] private string m_TableReference;
        [SerializeField] private string m_TableEntryReference;

        static LocalizedString() => Stubs.Engine.OnReset += Tables.Clear;

        public LocalizedString() { }
        public LocalizedString(string tableReference, string entryReference)
        {
            m_TableReference = tableReference;
            m_TableEntryReference = entryReference;
        }

        public string TableReference { get => m_TableReference; set => m_TableReference = value; }
        public string TableEntryReference { get => m_TableEntryReference; set => m_TableEntryReference = value; }
        /// <summary>
        /// Cached per locale and table until the engine resets. Tables come from JSON files under
        /// Resources, unlike Unity's string table assets. A file that is not there gives an empty
        /// table, so each of its entries returns the no-translation message.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(m_TableReference) || string.IsNullOrEmpty(m_TableEntryReference);

        /// <summary>The entry's text in the selected locale, or Unity's message when there is none.</summary>
        public string GetLocalizedString()
        {
            var code = Settings.LocalizationSettings.SelectedLocale?.Identifier.Code ?? "";
            var key = code + "/" + m_TableReference;
            if (!Tables.TryGetValue(key, out var table))
            {
                var file = Path.Combine(Resources.Root, "Localization", code, m_TableReference + ".json");
                table = File.Exists(file)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                    : new Dictionary<string, string>();
                Tables[key] = table;
            }
            return table.TryGetValue(m_TableEntryReference ?? "", out var text)
                ? text
                : $"No translation found for '{m_TableEntryReference}' in {m_TableReference}";
        }

        public override string ToString() => $"{m_TableReference}/{m_TableEntryReference}";
    }
}

namespace UnityEngine.Localization.Settings
{
    public static class LocalizationSettings
    {
        private static Locale _selected;

        static LocalizationSettings() => Stubs.Engine.OnReset += () => { _selected = null; SelectedLocaleChanged = null; };

        public static event Action<Locale> SelectedLocaleChanged;

        public static Locale SelectedLocale
        {
            // Null until set in this stub, whereas Unity picks a locale through its startup
            // selectors.
            get => _selected;
            set
            {
                if (_selected == value) return;
                _selected = value;
                SelectedLocaleChanged?.Invoke(value);
            }
        }
    }
}
