using System;
using System.Collections.Generic;
using System.IO;
namespace QuickViewHL7.DBSetup
{
    /// <summary>
    /// Segment and field definitions read from HL7Fields.txt beside the executable: tab-separated,
    /// one line a field with segment, sequence, name, data type, length, optionality, repeats and
    /// notes. Sequence 0 gives the segment's description as its name.
    /// </summary>
    public class HL7Definitions
    {
        private readonly Dictionary<string, string[]> rows = new Dictionary<string, string[]>();

        public HL7Definitions()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HL7Fields.txt");
            foreach (string line in File.ReadAllLines(path))
            {
                string[] columns = line.Split('\t');
                if (columns.Length == 8) rows[columns[0] + "." + columns[1]] = columns;
            }
        }

        /// <summary>
        /// Returns the line's eight columns; a segment or field the file lacks gets empty texts.
        /// </summary>
        public string[] Lookup(string segment, int sequence)
        {
            string[] columns;
            if (rows.TryGetValue(segment + "." + sequence, out columns)) return columns;
            return new[] { segment, sequence.ToString(), "", "", "", "", "", "" };
        }
    }
}
