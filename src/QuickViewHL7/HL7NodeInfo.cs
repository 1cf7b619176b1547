namespace QuickViewHL7
{
    /// <summary>
    /// The Tag of every message tree node: what kind of part it shows and where it is in the
    /// message. A new instance stands for the first segment as a whole until MsgIndex is set.
    /// </summary>
    public class HL7NodeInfo
    {
        public HL7NodeType NodeType;
        public string SegmentName;
        public HL7Index MsgIndex = new HL7Index(0, -1, -1, -1);

        public HL7NodeInfo(HL7NodeType nodeType, string segmentName)
        {
            NodeType = nodeType;
            SegmentName = segmentName;
        }
    }
}
