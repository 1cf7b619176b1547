using System;
using System.Collections.Generic;
using System.Linq;
namespace QuickViewHL7
{
    /// <summary>
    /// An HL7 v2 message held as its segments, with the standard | ~ ^ separators. Elements are
    /// read and written through HL7Index, whose numbering ToString describes.
    /// </summary>
    public class HL7Message
    {
        private readonly List<string> segments;

        /// <summary>
        /// Segments end at CR, LF or CRLF; empty lines are dropped.
        /// </summary>
        public HL7Message(string text)
        {
            segments = text.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>
        /// Returns the text at the index, or null where the message has no such element. MSH-1 and
        /// MSH-2 hold the separators themselves and are never split.
        /// </summary>
        public string GetElement(HL7Index index)
        {
            if (index.SegmentIdx < 0 || index.SegmentIdx >= segments.Count) return null;
            if (index.FieldIdx < 0) return segments[index.SegmentIdx];
            List<string> fields = Fields(segments[index.SegmentIdx]);
            if (index.FieldIdx >= fields.Count) return null;
            string value = fields[index.FieldIdx];
            if (IsSeparatorField(index)) return value;
            if (index.RepeatIdx > -1)
            {
                string[] repeats = value.Split('~');
                if (index.RepeatIdx >= repeats.Length) return null;
                value = repeats[index.RepeatIdx];
            }
            if (index.ComponentIdx > -1)
            {
                string[] components = value.Split('^');
                if (index.ComponentIdx < 1 || index.ComponentIdx > components.Length) return null;
                value = components[index.ComponentIdx - 1];
            }
            return value;
        }

        /// <summary>
        /// Replaces the element at the index, adding empty parts where the message has fewer.
        /// </summary>
        public void SetElement(HL7Index index, string value)
        {
            string segment = segments[index.SegmentIdx];
            if (index.FieldIdx < 0)
            {
                segments[index.SegmentIdx] = value;
                return;
            }
            if (index.ComponentIdx > -1)
            {
                var whole = new HL7Index(index.SegmentIdx, index.FieldIdx, -1, index.RepeatIdx);
                value = ReplacePart(GetElement(whole) ?? "", '^', index.ComponentIdx - 1, value);
                index = whole;
            }
            if (index.RepeatIdx > -1)
                value = ReplacePart(GetElement(new HL7Index(index.SegmentIdx, index.FieldIdx, -1, -1)) ?? "", '~', index.RepeatIdx, value);
            List<string> fields = Fields(segment);
            while (fields.Count <= index.FieldIdx) fields.Add("");
            fields[index.FieldIdx] = value;
            // MSH-1 is the "|" written between the name and MSH-2, so it is not joined again.
            string name = SegmentName(index.SegmentIdx);
            segments[index.SegmentIdx] = name + "|" + string.Join("|", name == "MSH" ? fields.Skip(1) : fields);
        }

        /// <summary>
        /// The segment's name, the text before its first "|".
        /// </summary>
        public string SegmentName(int segmentIdx)
        {
            return segments[segmentIdx].Split('|')[0];
        }

        /// <summary>
        /// The segment's fields, field 1 first. MSH-1 is the field separator itself.
        /// </summary>
        private static List<string> Fields(string segment)
        {
            var parts = segment.Split('|').ToList();
            if (parts[0] == "MSH") parts[0] = "|";
            else parts.RemoveAt(0);
            return parts;
        }

        private bool IsSeparatorField(HL7Index index)
        {
            return index.FieldIdx < 2 && SegmentName(index.SegmentIdx) == "MSH";
        }

        private static string ReplacePart(string text, char separator, int part, string value)
        {
            var parts = text.Split(separator).ToList();
            while (parts.Count <= part) parts.Add("");
            parts[part] = value;
            return string.Join(separator.ToString(), parts);
        }
    }
}
