using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Reads a comma-separated TextAsset from Resources. The first row names the columns; each value
/// becomes an int where it parses as one, else a float, else the text itself.
/// </summary>
public static class CSVReader
{
    public static List<Dictionary<string, object>> Read(string path)
    {
        var rows = new List<Dictionary<string, object>>();
        TextAsset data = Resources.Load<TextAsset>(path);
        string[] lines = data.text.Replace("\r", "").Split('\n');
        string[] header = lines[0].Split(',');

        for (int i = 1; i < lines.Length; i++)
        {
            if (lines[i].Trim() == "") continue;

            string[] values = lines[i].Split(',');
            var row = new Dictionary<string, object>();
            for (int j = 0; j < header.Length && j < values.Length; j++)
            {
                string value = values[j];
                if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n))
                    row[header[j]] = n;
                else if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
                    row[header[j]] = f;
                else
                    row[header[j]] = value;
            }
            rows.Add(row);
        }
        return rows;
    }
}
