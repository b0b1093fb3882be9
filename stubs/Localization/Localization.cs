// Stand-in for Unity's Localization package: locales and the selected locale.
using System;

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
