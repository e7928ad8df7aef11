// Stand-in for NGUI's Localization: a key table read from a CSV text asset (first row: KEY then the language names) and the chosen language.
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
    static string[] s_Languages = new string[0];
    static readonly Dictionary<string, string[]> s_Table = new Dictionary<string, string[]>();
    static string s_Language;

    /// <summary>The language in use; set it to one of the CSV's language columns.</summary>
    public static string language
    {
        get { return s_Language ?? (s_Languages.Length > 0 ? s_Languages[0] : "English"); }
        set { s_Language = value; }
    }

    /// <summary>Reads the CSV into the table (merge keeps the keys already read); false when there is nothing to read.</summary>
    public static bool LoadCSV(TextAsset asset, bool merge)
    {
        if (asset == null || string.IsNullOrEmpty(asset.text)) return false;
        if (!merge) s_Table.Clear();
        bool header = true;
        foreach (string raw in asset.text.Replace("\r", "").Split('\n'))
        {
            if (raw.Length == 0) continue;
            string[] cells = SplitRow(raw);
            if (header)
            {
                header = false;
                s_Languages = new string[cells.Length - 1];
                System.Array.Copy(cells, 1, s_Languages, 0, s_Languages.Length);
                continue;
            }
            string[] values = new string[cells.Length - 1];
            System.Array.Copy(cells, 1, values, 0, values.Length);
            s_Table[cells[0]] = values;
        }
        return true;
    }

    // Splits one CSV row; cells may be quoted, with "" for a quote inside.
    static string[] SplitRow(string line)
    {
        List<string> cells = new List<string>();
        System.Text.StringBuilder cell = new System.Text.StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (quoted)
            {
                if (c == '"' && i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; }
                else if (c == '"') quoted = false;
                else cell.Append(c);
            }
            else if (c == '"') quoted = true;
            else if (c == ',') { cells.Add(cell.ToString()); cell.Clear(); }
            else cell.Append(c);
        }
        cells.Add(cell.ToString());
        return cells.ToArray();
    }
}
