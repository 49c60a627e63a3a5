/*
 * Keeps one string table per language, keyed by localization key, and builds them lazily the first
 * time LocTable is read. RefreshLoc fills a language's table from a JSON file under the user's
 * Personal folder when that file exists, and otherwise from a bundled Resources text asset.
 * DoUpdate writes every loaded table back to those files. An instance holds only a key and
 * resolves it against the current language through ToString or the implicit string conversion.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;

[System.Serializable]
public partial class LocalizableText {
	public static SystemLanguage sCurrentLanguage = SystemLanguage.English;
	public static string sLocPath = "localization";

	public static void RefreshLoc(SystemLanguage pLang)
	{
		// On first use, the LocTable getter creates the outer dictionary and loads the current
		// language before this check runs. If pLang is that language, its table is then cleared
		// and loaded a second time.
		if (LocTable.ContainsKey(pLang))
			sLocTable[pLang].Clear();
		else
			sLocTable[pLang] = new Dictionary<string, string>();

		string lLocFile = GetLocFilePath(pLang);

		if (File.Exists(lLocFile))
		{
			JSONNode lFileNode = JSONNode.LoadFromTextFile(lLocFile);
			if (lFileNode != null)
			{
				foreach(KeyValuePair<string, JSONNode> lKvp in lFileNode.AsObject) {
					// Entries from the user file are stored without the unescaping that the
					// bundled path applies below.
					sLocTable[pLang][lKvp.Key] = lKvp.Value;
				}
			}
		}
		else
		{
			// With the default sLocPath, English loads the resource "localization/English". A
			// missing asset leaves lTextAsset null, and reading its text throws into the catch
			// below.
			TextAsset lTextAsset = Resources.Load(string.Format("{0}/{1}", sLocPath, pLang.ToString())) as TextAsset;

			try
			{
				JSONNode jsonObj = JSONNode.Parse(lTextAsset.text);
				foreach (KeyValuePair<string, JSONNode> lKvp in jsonObj.AsObject) {

                    if (pLang == SystemLanguage.English && lKvp.Key == "q001_flavor")
                    {
                        Debug.Log("blah");
                    }

					// The bundled path unescapes newlines and quotes and drops carriage returns.
					sLocTable[pLang][lKvp.Key] = lKvp.Value.ToString().Trim(new char[] {'"'}).Replace("\\n", "\n").Replace("\\r", string.Empty).Replace("\\\"", "\"");
				}
			}
			catch (System.Exception)
			{
                Debug.Log("exception processing json\n" + (lTextAsset ? lTextAsset.text : "no bundled resource for " + pLang));
				// The language keeps any entries added before the exception, so its table may be
				// partial or empty.
				return;
			}	
		}
	}

	public static void DoUpdate()
	{
		// Each loaded language is saved to its user file, so later RefreshLoc calls for it take
		// the file branch instead of the bundled one.
		foreach(SystemLanguage lLang in LocTable.Keys)
		{
			JSONNode lFileNode = new JSONClass();
			foreach(KeyValuePair<string, string> lKvp in LocTable[lLang])
			{
				lFileNode.Add(lKvp.Key, lKvp.Value);
			}

			string lLocFile = string.Empty;

			lLocFile = GetLocFilePath(lLang);

			lFileNode.SaveToTextFile(lLocFile);
		}
	}

	public static string GetLocFilePath(SystemLanguage pLang)
	{
		// For example, French resolves to the Personal folder followed by
		// /Gunbuds/localization/French.json on a system whose separator is '/'.
		return string.Format("{0}{1}{2}{1}{3}{1}{4}.json", System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), Path.DirectorySeparatorChar, "Gunbuds", sLocPath, pLang.ToString());
	}    

	public static string GetLocalizedText(string key)
	{
		return GetLocalizedText(key, sCurrentLanguage);
	}

    public static string GetLocalizedText(string key, SystemLanguage language)
	{
		// Throws KeyNotFoundException if the language was never loaded or the key is absent;
		// unlike ToString, it does not fall back to the key.
		return LocTable[language][key];
	}

    public override string ToString()
    {
        // A missing key is logged and the raw key is returned, so untranslated text shows up on
        // screen instead of throwing.
        if (!LocTable[sCurrentLanguage].ContainsKey(m_key))
        {
            Debug.LogError("Unlocalized key: " + m_key);
            return m_key;
        }

        return LocTable[sCurrentLanguage][m_key];
    }

    public static implicit operator string(LocalizableText pLocText)
    {
        // Same fallback as ToString: the key is logged and returned when the current language
        // lacks it.
        if (!LocTable[sCurrentLanguage].ContainsKey(pLocText.m_key))
        {
            Debug.LogError("Unlocalized key: " + pLocText.m_key);
            return pLocText.m_key;
        }

        return LocTable[sCurrentLanguage][pLocText.m_key];
    }

	private static Dictionary<SystemLanguage, Dictionary<string, string>> sLocTable;

	/// <summary>
	/// Every loaded language's table, made on first use with the current language loaded.
	/// </summary>
	public static Dictionary<SystemLanguage, Dictionary<string, string>> LocTable
	{
		get
		{
			if (sLocTable == null)
			{
				sLocTable = new Dictionary<SystemLanguage, Dictionary<string, string>>();
				RefreshLoc(sCurrentLanguage);
			}
			return sLocTable;
		}
	}
	public string m_key;
}
