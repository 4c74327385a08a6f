// Stand-in for GameToolkit.Localization (SystemLanguage API): current language + LocaleChanged, available languages, texts per language; no assets.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameToolkit.Localization
{
    public class LocaleChangedEventArgs : EventArgs
    {
    }

    public sealed class Localization
    {
        static Localization instance;
        SystemLanguage current = LocalizationSettings.Instance.AvailableLanguages[0];

        static Localization()
        {
            EngineLoop.Resetting += () => instance = null;
        }

        public static Localization Instance => instance ??= new Localization();

        public event EventHandler<LocaleChangedEventArgs> LocaleChanged;

        // Setting a different language raises LocaleChanged at once.
        public SystemLanguage CurrentLanguage
        {
            get => current;
            set
            {
                if (current == value) return;
                current = value;
                LocaleChanged?.Invoke(this, new LocaleChangedEventArgs());
            }
        }

        // The device language when it is available, else the first (default) one.
        public void SetSystemLanguage()
        {
            List<SystemLanguage> available = LocalizationSettings.Instance.AvailableLanguages;
            CurrentLanguage = available.Contains(Application.systemLanguage) ? Application.systemLanguage : available[0];
        }
    }

    public class LocalizationSettings
    {
        public static LocalizationSettings Instance { get; } = new LocalizationSettings();

        // The first entry is the default language; the host may change the list before the game starts.
        public List<SystemLanguage> AvailableLanguages { get; } = new List<SystemLanguage>
        {
            SystemLanguage.English, SystemLanguage.Polish, SystemLanguage.German, SystemLanguage.French, SystemLanguage.Spanish
        };
    }

    // A text asset with one value per language.
    public class LocalizedText : UnityEngine.Object
    {
        public Dictionary<SystemLanguage, string> values = new Dictionary<SystemLanguage, string>();

        // The value for the current language, else the default language's value.
        public string Value => values.TryGetValue(Localization.Instance.CurrentLanguage, out string v) ? v
            : values.TryGetValue(LocalizationSettings.Instance.AvailableLanguages[0], out v) ? v : null;
    }
}
