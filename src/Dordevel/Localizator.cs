/*
 * Resolves text by key in the current language; a choice stored by the setters beats the system
 * language. The table is parsed on the first GetText call and cached for the rest of the run.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Dordevel
{
    // English or Russian, kept in PlayerPrefs; texts from Resources/Localization.json (key -> language -> text).
    public static class Localizator
    {
        private const string LanguageKey = "Localizator_Language";
        private static Dictionary<string, Dictionary<string, string>> texts;

        public static SystemLanguage GetLanguage()
        {
            // Any system language but Russian counts as English, e.g. German gives English.
            var system = Application.systemLanguage == SystemLanguage.Russian ? SystemLanguage.Russian : SystemLanguage.English;
            return PlayerPrefs.GetString(LanguageKey, system.ToString()) == nameof(SystemLanguage.Russian) ? SystemLanguage.Russian : SystemLanguage.English;
        }

        public static void LocalizatorSetEnglish()
        {
            PlayerPrefs.SetString(LanguageKey, nameof(SystemLanguage.English));
        }

        public static void LocalizatorSetRussian()
        {
            PlayerPrefs.SetString(LanguageKey, nameof(SystemLanguage.Russian));
        }

        public static string GetText(string key)
        {
            if (texts == null)
            {
                var asset = Resources.Load<TextAsset>("Localization");
                // Without the asset the table stays empty and is never reloaded, so every key
                // returns itself.
                texts = asset != null ? JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(asset.text) : new Dictionary<string, Dictionary<string, string>>();
            }
            // A missing key or a missing language entry returns the key itself.
            return texts.TryGetValue(key, out var byLanguage) && byLanguage.TryGetValue(GetLanguage().ToString(), out var text) ? text : key;
        }
    }
}
