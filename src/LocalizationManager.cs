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
        string[] lines = csv.Replace("\r", "").Split('\n');
        List<string> header = SplitLine(lines[0]);
        string language = Configuration.GetLanguageID();
        int column = header.IndexOf(string.IsNullOrEmpty(language) ? defaultLanguage : language);
        if (column < 0)
            column = header.IndexOf(defaultLanguage);
        if (column < 1)
            return false;

        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        for (int i = 1; i < lines.Length; i++)
        {
            List<string> values = SplitLine(lines[i]);
            if (values.Count > column && values[0] != string.Empty)
                dictionary[values[0]] = values[column];
        }
        if (dictionary.Count == 0)
            return false;

        localizedText = dictionary;
        return true;
    }

    // Fields are separated by commas; a field in quotes may hold commas and doubled quotes.
    List<string> SplitLine(string line)
    {
        List<string> values = new List<string>();
        string value = string.Empty;
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (quoted)
            {
                if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                {
                    value += c;
                    i++;
                }
                else if (c == '"')
                    quoted = false;
                else
                    value += c;
            }
            else if (c == '"')
                quoted = true;
            else if (c == ',')
            {
                values.Add(value);
                value = string.Empty;
            }
            else
                value += c;
        }
        values.Add(value);
        return values;
    }

    public string GetLocalizedValue(string key)
    {
        string value;
        if (localizedText.TryGetValue(key, out value))
            return value;
        return key;
    }
}
