/*
 * Opens the sample message and checks the tree built on expansion and HL7Message indexing: PID
 * expanded into fields, repetitions and components, element lookups that return null past the end,
 * and an edit through UpdateNodeValue.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace QuickViewHL7.Tests
{
    public class MessageTreeTests
    {
        [Fact]
        public void SampleOpensIntoSegmentsAndPidExpandsIntoFieldsRepetitionsAndComponents()
        {
            using (MainForm form = TestSupport.OpenSample())
            {
                TreeNodeCollection segments = form.EditorTreeView.Nodes;
                Assert.Equal(new[] { "MSH", "EVN", "PID", "PV1" }, segments.Cast<TreeNode>().Select(n => n.Text));
                // MSH's first field node is MSH-1, the field separator, shown with index text 0.1.
                Assert.Equal("0.1 |", segments[0].FirstNode.Text);

                TreeNode pid = segments[2];
                pid.Expand();
                Assert.Equal(13, pid.Nodes.Count);
                // PID-3 holds two repetitions, so its children are repetition groupers labelled r0
                // and r1.
                TreeNode identifiers = pid.Nodes[2];
                identifiers.Expand();
                Assert.Equal(new[] { "2.3(r0) 123456^^^HOSP^MR", "2.3(r1) 987654^^^STATE^SS" }, identifiers.Nodes.Cast<TreeNode>().Select(n => n.Text));
                TreeNode name = pid.Nodes[4];
                name.Expand();
                Assert.Equal(new[] { "2.5.1 DOE", "2.5.2 JOHN" }, name.Nodes.Cast<TreeNode>().Select(n => n.Text));

                HL7Message message = form.EditorHL7Message;
                Assert.Equal("|", message.GetElement(new HL7Index(0, 0, -1, -1)));
                Assert.Equal("^~\\&", message.GetElement(new HL7Index(0, 1, -1, -1)));
                // Component 5 of repetition 1 of PID-3 is SS; repetition 2 does not exist and
                // field 40 is past the segment, so both give null.
                Assert.Equal("SS", message.GetElement(new HL7Index(2, 2, 5, 1)));
                Assert.Null(message.GetElement(new HL7Index(2, 2, 1, 2)));
                Assert.Null(message.GetElement(new HL7Index(2, 40, -1, -1)));
            }
        }

        [Fact]
        public void UpdateNodeValueChangesTheMessageAndTheNodesOfItsSegment()
        {
            using (MainForm form = TestSupport.OpenSample())
            {
                TreeNode pid = form.EditorTreeView.Nodes[2];
                pid.Expand();
                TreeNode name = pid.Nodes[4];
                name.Expand();

                // Component 1 of PID-5 is set; the field node's text and its rebuilt first child
                // both show ROE.
                form.UpdateNodeValue(new HL7Index(2, 4, 1, -1), "ROE");

                Assert.Equal("ROE^JOHN", form.EditorHL7Message.GetElement(new HL7Index(2, 4, -1, -1)));
                Assert.Equal("2.5 ROE^JOHN", name.Text);
                Assert.Equal("2.5.1 ROE", name.Nodes[0].Text);
            }
        }
    }
}
