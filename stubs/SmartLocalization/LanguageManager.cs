// Stand-in for SmartLocalization: languages are the files Resources/Languages/<code>.json beside
// the game (a "nativeName" and one text per key); English is loaded until another is chosen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode;
        public string nativeName;
    }

    /// <summary>
    /// Unlike SmartLocalization, whose LanguageManager is a MonoBehaviour, this is a plain object
    /// created on the first read of Instance, starting in English.
    /// </summary>
    public class LanguageManager
    {
        private static LanguageManager instance;
        private Dictionary<string, string> texts = new Dictionary<string, string>();

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LanguageManager();
                    instance.ChangeLanguage("en");
                }
                return instance;
            }
        }

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        private static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources", "Languages"); }
        }

        private static Dictionary<string, string> Read(string code)
        {
            var file = Path.Combine(Folder, code + ".json");
            return File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : null;
        }

        public List<SmartCultureInfo> GetSupportedLanguages()
        {
            return Directory.GetFiles(Folder, "*.json").OrderBy(f => f)
                .Select(f => Path.GetFileNameWithoutExtension(f))
                .Select(code => new SmartCultureInfo { languageCode = code, nativeName = Read(code)["nativeName"] })
                .ToList();
        }

        public SmartCultureInfo GetDeviceCultureIfSupported()
        {
            var code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return GetSupportedLanguages().FirstOrDefault(c => c.languageCode == code);
        }

        public void ChangeLanguage(string languageCode)
        {
            var loaded = Read(languageCode);
            if (loaded == null)
            {
                return;
            }
            texts = loaded;
            CurrentlyLoadedCulture = new SmartCultureInfo { languageCode = languageCode, nativeName = loaded["nativeName"] };
        }

        public string GetTextValue(string key)
        {
            return texts.TryGetValue(key, out var text) ? text : null;
        }
    }
}
