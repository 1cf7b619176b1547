/*
 * Names four kinds of HL7 node as enum values.
 */
namespace QuickViewHL7
{
    public enum HL7NodeType
    {
        HL7Segment,
        HL7Field,
        HL7Component,
        HL7RepeatGrouper,
    };
}
