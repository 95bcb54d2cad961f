using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Sydaza {
    /// <summary>
    /// The game's texts in the current language, read from the downloaded localisation file of that
    /// language, else from the one in Resources ("KEY = text" lines, "\n" for a new line). NGUI's
    /// Localization answers from the same texts.
    /// </summary>
    public class Localizer : MonoBehaviour {
        public static Localizer Instance { get; private set; }

        public event Action<bool> OnReady;
        public event Action OnLanguageChanged;

        private SystemLanguage m_language = SystemLanguage.Japanese;

        public SystemLanguage Language {
            get { return m_language; }
            set {
                m_language = value;
                Load();
                if (OnLanguageChanged != null) { OnLanguageChanged(); }
            }
        }

        void Awake() {
            Instance = this;
            Load();
        }

        private void Load() {
            string text = null;
            string path = ExtraResourcesLoader.GetLocalizationFilePath(m_language);
            if (File.Exists(path)) { text = File.ReadAllText(path); }
            else {
                TextAsset asset = Resources.Load<TextAsset>(m_language.ToString());
                if (asset != null) { text = asset.text; }
            }
            if (text == null) { Debug.LogError("Localizer: no texts for " + m_language); }
            Localization.instance.Set(m_language.ToString(), Parse(text ?? string.Empty));
            if (OnReady != null) { OnReady(text != null); }
        }

        private static Dictionary<string, string> Parse(string text) {
            var texts = new Dictionary<string, string>();
            foreach (string line in text.Split('\n')) {
                int eq = line.IndexOf('=');
                if (eq <= 0 || line.StartsWith("//")) { continue; }
                texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
            }
            return texts;
        }

        /// <summary>The text of a key (the key itself when it has none), formatted with args if any.</summary>
        public string Get(string key, params object[] args) {
            string text = Localization.instance.Get(key);
            return args == null || args.Length == 0 ? text : string.Format(text, args);
        }
    }
}
