// Stand-in for Ideafixxxer's CsvParser (outside code, not here): hands the work on to the CsvHelper package.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CsvHelper.Configuration;

namespace Ideafixxxer.CsvParser
{
    public class CsvParser
    {
        /// <summary>
        /// Splits CSV text into records, one string[] of fields per record. Rows may have different
        /// numbers of fields; quoted fields may hold commas, quotes and newlines; blank lines give no row.
        /// </summary>
        public string[][] Parse(string text)
        {
            List<string[]> rows = new List<string[]>();
            if (string.IsNullOrEmpty(text)) return rows.ToArray();
            CsvConfiguration config = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                HasHeaderRecord = false,
                BadDataFound = null,
                MissingFieldFound = null,
                IgnoreBlankLines = true,
            };
            using (StringReader reader = new StringReader(text))
            using (CsvHelper.CsvParser parser = new CsvHelper.CsvParser(reader, config))
            {
                while (parser.Read())
                    rows.Add(parser.Record);
            }
            return rows.ToArray();
        }
    }
}
