/*
 * Parses CSV text. SplitCsvGrid cuts the text into lines, passes each line to SplitCsvLine for its
 * fields, and copies them into a grid indexed by column, then row, sized by the widest line.
 */
using System.Collections.Generic;
using System.Text;

public class CSVReader {
    /// <summary>
    /// Splits CSV text into grid[column, row], with one spare column and row. Quoted fields may hold
    /// commas and doubled quotes. With skipEmptyLines, blank lines are left out.
    /// </summary>
    public static string[,] SplitCsvGrid(string csvText, bool skipEmptyLines) {
        List<List<string>> lines = new List<List<string>>();
        // Carriage returns are removed first, so \r\n line endings split the same way as \n.
        foreach (string line in csvText.Replace("\r", "").Split('\n')) {
            if (skipEmptyLines && line.Trim().Length == 0) {
                continue;
            }
            lines.Add(SplitCsvLine(line));
        }
        int width = 0;
        foreach (List<string> fields in lines) {
            width = System.Math.Max(width, fields.Count);
        }
        // Cells a line does not fill stay null. For example, the lines a,b and c give a 3 by 3
        // grid where grid[1,1] is null.
        string[,] grid = new string[width + 1, lines.Count + 1];
        for (int y = 0; y < lines.Count; y++) {
            for (int x = 0; x < lines[y].Count; x++) {
                grid[x, y] = lines[y][x];
            }
        }
        return grid;
    }

    public static List<string> SplitCsvLine(string line) {
        List<string> fields = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++) {
            char c = line[i];
            if (quoted) {
                // Inside quotes, a doubled quote adds one quote and skips the second. A lone quote
                // ends quoting, and later characters still join the same field.
                if (c == '"' && i + 1 < line.Length && line[i + 1] == '"') {
                    field.Append('"');
                    i++;
                } else if (c == '"') {
                    quoted = false;
                } else {
                    field.Append(c);
                }
            } else if (c == '"') {
                quoted = true;
            } else if (c == ',') {
                fields.Add(field.ToString());
                field.Clear();
            } else {
                field.Append(c);
            }
        }
        // The last field is added after the loop, so an empty line gives one empty field and a
        // trailing comma gives an empty last field.
        fields.Add(field.ToString());
        return fields;
    }
}
