using System;

namespace TireInsightBLE.Models
{
    public class MultiLanguage
    {
        /// <summary>The texts of the phone's language, by row index.</summary>
        public static string[] mainLan;

        /// <summary>
        /// Reads one language out of the text table: each line is a row index followed by one
        /// tab-separated column per language.
        /// </summary>
        public static string[] TsLanguage(int column, string table)
        {
            string[] lines = table.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            string[][] rows = Array.ConvertAll(lines, line => line.Split('\t'));
            int size = 0;
            foreach (string[] row in rows)
            {
                size = Math.Max(size, int.Parse(row[0]) + 1);
            }
            string[] texts = new string[size];
            for (int i = 0; i < size; i++)
            {
                texts[i] = "";
            }
            foreach (string[] row in rows)
            {
                texts[int.Parse(row[0])] = column < row.Length ? row[column] : "";
            }
            return texts;
        }
    }
}
