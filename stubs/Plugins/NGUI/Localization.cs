// Stand-in for NGUI's Localization: the game's texts come from the "Localization" text asset
// (src/Resources/Localization.txt), CSV with a header line "KEY,<language>,<language>..." and one
// line per key; a field may be quoted ("" is a quote inside), and \n in a text is a line break.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
    /// <summary>The language column Get reads.</summary>
    public static string language = "English";

    private static List<string> mLanguages;
    private static Dictionary<string, List<string>> mTexts;

    /// <summary>
    /// The text of key in the current language, or the key itself when there is none.
    /// </summary>
    public static string Get(string key)
    {
        if (mTexts == null)
            Load();
        List<string> texts;
        int column = mLanguages.IndexOf(language);
        if (column > 0 && mTexts.TryGetValue(key, out texts) && column < texts.Count)
            return texts[column];
        return key;
    }

    private static void Load()
    {
        mLanguages = new List<string>();
        mTexts = new Dictionary<string, List<string>>();
        TextAsset asset = Resources.Load<TextAsset>("Localization");
        if (asset == null || string.IsNullOrEmpty(asset.text))
            return;
        List<List<string>> rows = ReadCsv(asset.text);
        mLanguages = rows[0];
        for (int i = 1; i < rows.Count; i++)
            if (rows[i][0].Length > 0)
                mTexts[rows[i][0]] = rows[i];
    }

    private static List<List<string>> ReadCsv(string text)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c != '"')
                    field.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"')
                    field.Append(text[++i]);
                else
                    quoted = false;
            }
            else if (c == '"')
                quoted = true;
            else if (c == ',' || c == '\n')
            {
                row.Add(field.ToString().Replace("\\n", "\n"));
                field.Length = 0;
                if (c == '\n')
                {
                    rows.Add(row);
                    row = new List<string>();
                }
            }
            else if (c != '\r')
                field.Append(c);
        }
        row.Add(field.ToString().Replace("\\n", "\n"));
        rows.Add(row);
        return rows;
    }
}
