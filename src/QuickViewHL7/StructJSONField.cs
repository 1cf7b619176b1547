/*
 * Holds a repeat count and an array of field values, both as public fields.
 */
using System.Web.Script.Serialization;
namespace QuickViewHL7
{
    class StructJSONField 
    {
        public int repeats;
        public object[] fields;
    }
}
