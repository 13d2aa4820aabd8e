/*
 * Keeps one persistent instance holding the current language's key-to-text table, built from a CSV
 * grid at wake. GetDictionary picks a language from its argument, the saved setting or the system
 * language. It maps each entry of the Key line to the chosen language's line, then raises
 * OnLanguageChange so subscribers such as LocalizedText refresh. GetLocalizedValue reads the table
 * and falls back to a readable form of the key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Firebase;
using Firebase.RemoteConfig;

public class LocalizationManager : MonoBehaviour {

	public delegate void LanguageChangeHandler();
	public event LanguageChangeHandler OnLanguageChange;   

	public static LocalizationManager instance;

	string defaultLanguage = "English";
	string defaultKey = "Key";
	private Dictionary <string, string> localizedText;
    private bool isReady = false;
    public List<string> supportedList;

    void Awake()
    {
        // The first instance is kept across scene loads, and any later copy destroys itself.
        if (instance == null)
        {
            instance = this;
            GetDictionary(RemoteFilesData.GetLanguageData());
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != null)
        {
            Destroy(gameObject);
        }
    }
		
	public string GetLocalizedValue(string key)
	{
		var result = key;
		if (localizedText != null)
        {
            if (localizedText.ContainsKey(key))
            {
                result = localizedText[key];
            }
            else
            {
                // A missing key shows with underscores turned into spaces; for example,
                // "NEW_CHALLENGE" becomes "NEW CHALLENGE". Before any table is built, the key is
                // returned unchanged.
                result = key.Replace("_", " ");
            }
		}
		return result;
	}

	public bool GetIsReady()
	{
        return this.isReady;
	}

	public bool GetDictionary(string csvText, string langID = null)
	{
		// The first grid index selects a language line whose column 0 holds its name, and the
		// second index runs over the entries.
		string[,] result = CSVReader.SplitCsvGrid(csvText, true);

		if (result.Length > 0)
        {
            if (string.IsNullOrEmpty(langID))
                langID = Configuration.GetLanguageID();

            if (string.IsNullOrEmpty(langID))
            {
                if (Application.systemLanguage == SystemLanguage.Indonesian)
                {
                    langID = SystemLanguage.Vietnamese.ToString(); // change to vietnamese
                }
                else
                {
                    langID = Application.systemLanguage.ToString();
                }
            }
            // Rebuilt on every call, replacing the previous language's table and list.
            localizedText = new Dictionary<string, string>();
            supportedList = new List<string>();

            int indexName = 0;
            int indexCode = 0;
            for (int j = 0; j < result.GetUpperBound(0); j++)
            {
                var name = result[j, 0].Trim();
                if (name != string.Empty)
                {
                    if (name == this.defaultKey)
                    {
                        // If no line is named "Key", indexName stays 0.
                        indexName = j;
                    }
                    supportedList.Add(name);
                }
            }

            // An unknown language falls back to English. supportedList skips blank names, so the
            // language's own grid row is looked up by its name.
            indexCode = supportedList.IndexOf(langID);
            if (indexCode < 0)
            {
                indexCode = supportedList.IndexOf(defaultLanguage);
            }
            string language = indexCode >= 0 ? supportedList[indexCode] : null;
            // Turns the chosen name back into its grid index, since the supportedList position can
            // differ from the grid position.
            for (int j = 0; language != null && j < result.GetUpperBound(0); j++)
            {
                if (result[j, 0].Trim() == language)
                {
                    indexCode = j;
                }
            }

            if (indexName >= 0 && indexCode >= 0)
            {
                for (int j = 0; j < result.GetUpperBound(1); j++)
                {
                    if (!string.IsNullOrEmpty(result[indexName, j]))
                    {
                        // Dictionary.Add throws if the Key line repeats a key. Literal "\n"
                        // sequences in the text become real line breaks.
                        this.localizedText.Add(result[indexName, j], result[indexCode, j].Replace("\\n", "\n"));
                    }
                }
            }
			

			if (OnLanguageChange != null) {
				OnLanguageChange ();
			}

			return true;
		}

		// Returns false only for an empty grid, leaving the current table as it was.
		return false;

	}

	

}
