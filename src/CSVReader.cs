/*
 * Turns song config text into Items keyed by path. GetConfig skips the first line as the header,
 * and it skips blank lines. It splits every other line on commas and reads the numbers with
 * invariant culture, so "120.5" parses the same in any locale. A later line with the same path
 * replaces an earlier one.
 */
using System.Collections.Generic;
using System.Globalization;

public static class CSVReader
{
    // Song config text: a header line (Path,Name,BMP,StartTime,Diamonds,Type,MP3 version), then one song a line.
    public static Dictionary<string, Item> GetConfig(string csv)
    {
        Dictionary<string, Item> items = new Dictionary<string, Item>();
        string[] lines = csv.Split('\n');
        for (int i = 1; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            if (line.Length == 0)
                continue;
            string[] values = line.Split(',');
            Item item = new Item(values[0], values[1],
                float.Parse(values[2], CultureInfo.InvariantCulture),
                float.Parse(values[3], CultureInfo.InvariantCulture),
                int.Parse(values[4]),
                values[5],
                int.Parse(values[6]));
            items[item.path] = item;
        }
        return items;
    }
}
