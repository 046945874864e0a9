// Replacement for NGUI: Localization (texts from Resources/<language>.txt) and UILocalize.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
    static Localization mInstance;

    // Loaded by the first `instance` when no language was set before.
    public string startingLanguage = "en";
    string mLanguage;
    readonly Dictionary<string, string> mDictionary = new Dictionary<string, string>();

    // The scene's Localization, or a new one on its own object when there is none.
    public static Localization instance
    {
        get
        {
            if (mInstance == null)
            {
                Localization[] found = FindObjectsOfType<Localization>();
                mInstance = found.Length > 0 ? found[0] : new GameObject("_Localization").AddComponent<Localization>();
            }
            if (mInstance.mLanguage == null) mInstance.currentLanguage = mInstance.startingLanguage;
            return mInstance;
        }
    }

    // Setting it reads the TextAsset Resources.Load(language): one "key = value" a line ("\n" in a value is a
    // line break, lines starting with "//" are comments), then relabels every live UILocalize.
    public string currentLanguage
    {
        get { return mLanguage; }
        set
        {
            if (value == null || value == mLanguage) return;
            mLanguage = value;
            mDictionary.Clear();
            TextAsset asset = Resources.Load(value) as TextAsset;
            if (asset == null) Debug.LogWarning("Localization: no text for language '" + value + "'");
            else
            {
                foreach (string raw in asset.text.Split('\n'))
                {
                    string line = raw.Trim();
                    int eq = line.IndexOf('=');
                    if (eq <= 0 || line.StartsWith("//")) continue;
                    mDictionary[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
                }
            }
            foreach (UILocalize loc in FindObjectsOfType<UILocalize>()) loc.Localize();
        }
    }

    // The text for key in the current language, or the key itself when there is none.
    public string Get(string key)
    {
        string value;
        return key != null && mDictionary.TryGetValue(key, out value) ? value : key;
    }
}

// Sets the label on its object to the localized text of `key`, on Start, on each later
// enable and when Localize() is called.
[RequireComponent(typeof(UILabel))]
public class UILocalize : MonoBehaviour
{
    public string key;
    bool mStarted;

    void Start() { mStarted = true; Localize(); }
    void OnEnable() { if (mStarted) Localize(); }

    public void Localize()
    {
        if (string.IsNullOrEmpty(key)) return;
        GetComponent<UILabel>().text = Localization.instance.Get(key);
    }
}
