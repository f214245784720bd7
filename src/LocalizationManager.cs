/*
 * Maps text keys to strings of one language, in one instance that lasts across scenes. The first
 * instance loads the language csv in Awake; any later one destroys itself. GetLocalizedValue falls
 * back to the key itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager instance;
    public string defaultLanguage = "en";

    private Dictionary<string, string> localizedText;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            GetDictionary(RemoteFilesData.GetLanguageData());
        }
        else if (instance != null)
        {
            Destroy(gameObject);
        }
    }

    // The csv has a KEY column, then one column per language id (the header names them).
    public bool GetDictionary(string csv)
    {
        // Removes carriage returns so the last column of each line doesn't end in "\r".
        string[] lines = csv.Replace("\r", "").Split('\n');
        string[] header = lines[0].Split(',');
        // Uses the column named by Configuration.GetLanguageID, else the defaultLanguage column.
        int column = System.Array.IndexOf(header, Configuration.GetLanguageID());
        if (column < 0)
            column = System.Array.IndexOf(header, defaultLanguage);
        // Column 0 holds the keys, so below 1 means no usable language column; e.g. header
        // KEY,en,fr with language fr gives column 2.
        if (column < 1)
            return false;

        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        for (int i = 1; i < lines.Length; i++)
        {
            string[] values = lines[i].Split(',');
            // Lines too short for the column are skipped, and a repeated key keeps its last value.
            if (values.Length > column)
                dictionary[values[0]] = values[column];
        }
        // On failure the dictionary already loaded stays in use.
        if (dictionary.Count == 0)
            return false;

        localizedText = dictionary;
        return true;
    }

    public string GetLocalizedValue(string key)
    {
        string value;
        if (localizedText.TryGetValue(key, out value))
            return value;
        return key;
    }
}
