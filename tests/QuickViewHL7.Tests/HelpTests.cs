/*
 * Checks the HL7Fields.txt shipped with the build through HL7Definitions: a known field gives its
 * name and data type, sequence 0 a segment's description, and an unknown segment empty columns.
 */
using QuickViewHL7.DBSetup;
using Xunit;

namespace QuickViewHL7.Tests
{
    public class HelpTests
    {
        [Fact]
        public void ShippedDefinitionsNameFieldsAndSegmentsAndLeaveUnknownOnesEmpty()
        {
            var definitions = new HL7Definitions();
            string[] patientName = definitions.Lookup("PID", 5);
            Assert.Equal("Patient Name", patientName[2]);
            Assert.Equal("XPN", patientName[3]);
            Assert.Equal("Event Type", definitions.Lookup("EVN", 0)[2]);
            Assert.Equal("", definitions.Lookup("ZZZ", 0)[2]);
            Assert.Equal("", definitions.Lookup("ZZZ", 1)[3]);
        }
    }
}
