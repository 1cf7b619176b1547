/*
 * Holds a position within an HL7 message as segment, field, component and repeat numbers, and
 * renders it as text. A negative field, repeat or component index leaves that level out of the
 * text.
 */
using System;
using System.Runtime.InteropServices;

namespace QuickViewHL7
{
    [ComVisible(true)]
    public struct HL7Index
    {
        public int SegmentIdx;
        public int FieldIdx;
        public int ComponentIdx;
        public int RepeatIdx;

        public HL7Index(int seg, int fld, int cmp, int rpt)
        {
            this.SegmentIdx = seg;
            this.FieldIdx = fld;
            this.ComponentIdx = cmp;
            this.RepeatIdx = rpt;
        }

        public bool InRepeatGroup()
        {
            // A repeat of 0 counts as outside a repeat group here, though ToString still prints it
            // as (r0).
            return (RepeatIdx > 0);
        }

        public void SetData(int seg, int fld, int cmp, int rpt)
        {
            this.SegmentIdx = seg;
            this.FieldIdx = fld;
            this.ComponentIdx = cmp;
            this.RepeatIdx = rpt;
        }

        public override string ToString()
        {
            string sIndex = SegmentIdx.ToString();
            if (FieldIdx > -1)
            {
                // Only the field is shown one-based, and checked makes a FieldIdx of int.MaxValue
                // throw OverflowException. For seg 2, fld 3, rpt 0 and cmp 1, the text grows from
                // 2 to 2.4, then 2.4(r0), then 2.4(r0).1.
                sIndex += "." + checked(FieldIdx + 1);
                if (RepeatIdx > -1) sIndex = String.Format("{0}(r{1})", sIndex, RepeatIdx);
                if (ComponentIdx > -1) sIndex += "." + (ComponentIdx);
            }
            return sIndex;
        }
    }
}
