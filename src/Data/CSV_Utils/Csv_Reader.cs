/*
 * Loads a text asset from Resources and splits it into rows of string fields, handling quoted
 * fields, doubled quotes and CR, LF or CRLF line breaks. It makes one pass over the characters,
 * building the current field and using a quote counter to decide whether a comma or line break is
 * a separator or literal text.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class Csv_Reader
{
    public static List<List<string>> read_csv(string path)
    {
        // If there is no TextAsset at this Resources path, data is null and the next line throws.
        TextAsset data = Resources.Load(path, typeof(TextAsset)) as TextAsset;

        char[] chars = Encoding.UTF8.GetString(data.bytes).ToCharArray();

        List<List<string>> rows = new List<List<string>>();
        rows.Add(new List<string>());

        int currentRow = 0;
        // 0 means no quote seen in this field, 1 means inside quotes, 2 means the quotes have
        // closed; separators count only at 0 or 2.
        int qutoeCount = 0;
        int totalChars = chars.Length;
        StringBuilder currentField = new StringBuilder();

        {
            for (int i = 0; i < totalChars; i++)
            {
                char c = chars[i];
                switch (c)
                {
                case ',':
                    if (qutoeCount == 0 || qutoeCount == 2)
                    {
                        rows[currentRow].Add(currentField.ToString());
                        currentField = new StringBuilder();
                        qutoeCount = 0;
                        }
                        else
                        {
                            currentField.Append(c);
                        }
                        break;
                    case '\r':
                    case '\n':
                        if (qutoeCount == 0 || qutoeCount == 2)
                        {
                            rows[currentRow].Add(currentField.ToString());
                            currentField = new StringBuilder();
                            rows.Add(new List<string>());
                            currentRow++;
                            // A CR followed by LF is one break, so the LF is skipped rather than
                            // opening an empty row.
                            if (c == '\r' && i + 1 < totalChars && chars[i + 1] == '\n') i++;
                            qutoeCount = 0;
                        }
                        else
                        {
                            currentField.Append(c);
                        }
                        break;
                    case '"':

                        // Inside quotes, a doubled quote gives one literal quote, so the field
                        // "a""b" yields a"b.
                        if (qutoeCount == 1 && i + 1 < totalChars && chars[i + 1] == '"')
                        {
                            i++;
                            currentField.Append(c);
                        }
                        else
                        {
                            qutoeCount++;
                        }
                        break;
                    default:
                        currentField.Append(c);
                        break;
                }
            }
        }

        if (currentField.Length > 0 || rows[currentRow].Count > 0)
        {
            rows[currentRow].Add(currentField.ToString());
        }

        // A trailing line break leaves an empty last row, so a,b followed by LF ends as the single
        // row [a, b].
        if (rows[currentRow].Count == 0)
        {
            rows.RemoveAt(currentRow);
        }

        return rows;
    }
}
