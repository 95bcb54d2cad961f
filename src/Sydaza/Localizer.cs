using System;
using UnityEngine;

namespace Sydaza {
    /// <summary>
    /// The game's texts in the current language, read from the localisation text file of that
    /// language ("KEY = text" lines), which NGUI's Localization answers from too.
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
            TextAsset asset = Resources.Load<TextAsset>(m_language.ToString());
            if (asset != null) { Localization.instance.Load(asset); }
            else { Debug.LogError("Localizer: no texts for " + m_language); }
            if (OnReady != null) { OnReady(asset != null); }
        }

        /// <summary>The text of a key (the key itself when it has none), formatted with args if any.</summary>
        public string Get(string key, params object[] args) {
            string text = Localization.instance.Get(key);
            return args == null || args.Length == 0 ? text : string.Format(text, args);
        }
    }
}
