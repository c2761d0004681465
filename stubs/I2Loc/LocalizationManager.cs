// Stands in for I2 Localization's I2.Loc.LocalizationManager: looks terms up in Resources/I2Languages.json.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// The data file is shaped
    /// {"languages":[{"name":"English","code":"en"},...],"terms":{"Term":["English text",...]}},
    /// one text per language in the order of "languages".
    /// </summary>
    public static class LocalizationManager
    {
        private const string k_DataPath = "I2Languages";

        private static List<string> s_Languages;
        private static List<string> s_Codes;
        private static Dictionary<string, string[]> s_Terms;
        private static int s_Current;

        public static List<ILocalizationParamsManager> ParamManagers = new List<ILocalizationParamsManager>();

        public static string CurrentLanguage
        {
            get
            {
                _Load();
                return s_Current < s_Languages.Count ? s_Languages[s_Current] : string.Empty;
            }
            set
            {
                _Load();
                int index = s_Languages.IndexOf(value);
                if (index >= 0)
                {
                    s_Current = index;
                }
            }
        }

        public static string CurrentLanguageCode
        {
            get
            {
                _Load();
                return s_Current < s_Codes.Count ? s_Codes[s_Current] : string.Empty;
            }
        }

        public static List<string> GetAllLanguages()
        {
            _Load();
            return new List<string>(s_Languages);
        }

        /// <summary>
        /// A term with no text in the current language is missing: false, and an empty string.
        /// </summary>
        public static bool TryGetTranslation(string Term, out string Translation, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false)
        {
            _Load();
            Translation = string.Empty;
            string[] texts;
            if (Term == null || !s_Terms.TryGetValue(Term, out texts) || s_Current >= texts.Length || string.IsNullOrEmpty(texts[s_Current]))
            {
                return false;
            }
            Translation = applyParameters ? _ApplyParameters(texts[s_Current]) : texts[s_Current];
            return true;
        }

        /// <summary>
        /// Texts are only looked up on request, so there are no Localize components to refresh.
        /// </summary>
        public static void LocalizeAll(bool Force = false)
        {
        }

        private static string _ApplyParameters(string text)
        {
            return Regex.Replace(text, @"\{\[(.*?)\]\}", (Match m) =>
            {
                foreach (ILocalizationParamsManager manager in ParamManagers)
                {
                    string value = manager.GetParameterValue(m.Groups[1].Value);
                    if (value != null)
                    {
                        return value;
                    }
                }
                return m.Value;
            });
        }

        private static void _Load()
        {
            if (s_Terms != null)
            {
                return;
            }
            s_Languages = new List<string>();
            s_Codes = new List<string>();
            s_Terms = new Dictionary<string, string[]>();
            TextAsset asset = Resources.Load<TextAsset>(k_DataPath);
            if (asset == null)
            {
                return;
            }
            JObject data = JObject.Parse(asset.text);
            foreach (JToken language in (JArray)data["languages"])
            {
                s_Languages.Add((string)language["name"]);
                s_Codes.Add((string)language["code"]);
            }
            foreach (JProperty term in ((JObject)data["terms"]).Properties())
            {
                s_Terms[term.Name] = term.Value.ToObject<string[]>();
            }
            // Starts in the device's language when the data has it, else in the first one.
            s_Current = System.Math.Max(0, s_Languages.IndexOf(Application.systemLanguage.ToString()));
        }
    }
}
