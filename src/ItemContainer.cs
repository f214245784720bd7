/*
 * Turns remote song JSON into Items keyed by path. Text that isn't a JSON object gives an empty
 * dictionary. Each entry's key becomes the path, and Get fills any field that is absent with a
 * default.
 */
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;

public static class ItemContainer
{
    // Remote Config Songs_MIDI / Songs_BPM: an object of songs keyed by path, e.g.
    // {"TrapHipHop.mp3": {"name": "Trap Hip Hop", "bmp": 120, "startTime": 0, "diamonds": 0, "type": "OPEN", "version": 1}}
    // ("theme" and "fullPath" are optional too).
    public static Dictionary<string, Item> JsonDecode(string json)
    {
        Dictionary<string, Item> items = new Dictionary<string, Item>();
        Dictionary<string, object> songs = Json.Deserialize(json) as Dictionary<string, object>;
        if (songs == null)
            return items;
        foreach (KeyValuePair<string, object> song in songs)
        {
            // Each song value must be a JSON object, or this cast throws.
            Dictionary<string, object> data = (Dictionary<string, object>)song.Value;
            Item item = new Item(song.Key,
                (string)Get(data, "name", song.Key),
                Convert.ToSingle(Get(data, "bmp", 120)),
                Convert.ToSingle(Get(data, "startTime", 0)),
                Convert.ToInt32(Get(data, "diamonds", 0)),
                (string)Get(data, "type", SONGTYPE.OPEN.ToString()),
                Convert.ToInt32(Get(data, "version", 0)));
            item.theme = Convert.ToInt32(Get(data, "theme", -1));
            item.fullPath = (string)Get(data, "fullPath", null);
            items[item.path] = item;
        }
        return items;
    }

    /// <summary>
    /// Returns defaultValue only when the key is absent; a key present with null stays null.
    /// </summary>
    static object Get(Dictionary<string, object> data, string key, object defaultValue)
    {
        object value;
        return data.TryGetValue(key, out value) ? value : defaultValue;
    }
}
