// Stand-in for NGUI (Localization, UILocalize): Localization holds the dictionaries the app sets, one per
// language, and answers from the current one; UILocalize puts the text of its key in its label when it
// starts and whenever it is enabled again. Written from the callers in src/; see README.
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
	static readonly Dictionary<string, Dictionary<string, string>> dictionaries = new Dictionary<string, Dictionary<string, string>>();
	static Dictionary<string, string> current = new Dictionary<string, string>();
	static string mLanguage;

	// The current language; only a language that was Set can be chosen.
	public static string language
	{
		get { return mLanguage; }
		set
		{
			Dictionary<string, string> dictionary;
			if (value != null && dictionaries.TryGetValue(value, out dictionary))
			{
				mLanguage = value;
				current = dictionary;
			}
		}
	}

	// Keeps the dictionary for the language and makes that language the current one.
	public static void Set(string languageName, Dictionary<string, string> dictionary)
	{
		dictionaries[languageName] = dictionary ?? new Dictionary<string, string>();
		language = languageName;
	}

	// The text for key, or the key itself when there is none.
	public static string Get(string key)
	{
		string text;
		if (key != null && current.TryGetValue(key, out text))
			return text;
		return key;
	}

	public static bool Exists(string key)
	{
		return key != null && current.ContainsKey(key);
	}
}

public class UILocalize : MonoBehaviour
{
	public string key;

	bool started;

	// Sets the text of the label on this object.
	public string value
	{
		set
		{
			UILabel label = GetComponent<UILabel>();
			if (label != null)
				label.text = value;
		}
	}

	void Start()
	{
		started = true;
		Localize();
	}

	void OnEnable()
	{
		if (started)
			Localize();
	}

	void Localize()
	{
		if (!string.IsNullOrEmpty(key))
			value = Localization.Get(key);
	}
}
