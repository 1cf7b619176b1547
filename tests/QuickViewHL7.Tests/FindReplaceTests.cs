/*
 * Drives the find and replace dialog through MainForm on the sample message and checks each hit by
 * the text of the selected tree node. The dialog is reached as the form's one owned
 * FindReplaceOpts and its controls by name, so the tests depend on those names; the saved-search
 * test also reads the shared settings through AppConfig.Instance.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace QuickViewHL7.Tests
{
    public class FindReplaceTests
    {
        /// <summary>
        /// Single also checks that ShowFindDialog left exactly one find dialog owned by the form.
        /// </summary>
        private static FindReplaceOpts ShowDialog(MainForm form, string term, bool matchCase = false)
        {
            form.ShowFindDialog();
            FindReplaceOpts dialog = form.OwnedForms.OfType<FindReplaceOpts>().Single();
            dialog.Controls["comboMRUSearch"].Text = term;
            dialog.MatchCase = matchCase;
            return dialog;
        }

        private static string Selected(MainForm form)
        {
            TreeNode node = form.EditorTreeView.SelectedNode;
            return node == null ? null : node.Text;
        }

        /// <summary>
        /// Matching ignores case by default, and FindNext wraps from the last hit 2.9.1 back to
        /// 2.5.1. Replace changes the current hit, updates the tree text and moves to the next hit;
        /// replacing with nothing empties component 1 of PID-9, leaving ^JOHNNY.
        /// </summary>
        [Fact]
        public void FindSelectsTheComponentFindNextWrapsAndReplaceChangesTheHit()
        {
            using (MainForm form = TestSupport.OpenSample())
            {
                FindReplaceOpts dialog = ShowDialog(form, "doe");
                dialog.DoFindNext();
                Assert.Equal("2.5.1 DOE", Selected(form));
                form.FindNext();
                Assert.Equal("2.9.1 DOE", Selected(form));
                form.FindNext();
                Assert.Equal("2.5.1 DOE", Selected(form));

                dialog.Controls["comboMRUReplace"].Text = "ROE";
                ((Button)dialog.Controls["btnReplace"]).PerformClick();
                Assert.Equal("ROE^JOHN", form.EditorHL7Message.GetElement(new HL7Index(2, 4, -1, -1)));
                Assert.Equal("2.5 ROE^JOHN", form.EditorTreeView.Nodes[2].Nodes[4].Text);
                Assert.Equal("2.9.1 DOE", Selected(form));

                dialog.Controls["comboMRUReplace"].Text = "";
                ((Button)dialog.Controls["btnReplace"]).PerformClick();
                Assert.Equal("^JOHNNY", form.EditorHL7Message.GetElement(new HL7Index(2, 8, -1, -1)));
            }
        }

        [Fact]
        public void ReplaceOnADialogWithNoSavedSearchFindsTheFirstHit()
        {
            using (MainForm form = TestSupport.OpenSample())
            {
                // With no saved search, the first Replace click selects the first hit and leaves
                // its text DOE unchanged.
                AppConfig.Instance.ActiveProfile.MostRecentSearch = null;
                ((Button)ShowDialog(form, "doe").Controls["btnReplace"]).PerformClick();
                Assert.Equal("2.5.1 DOE", Selected(form));
            }
        }

        [Fact]
        public void TermWithFieldSeparatorStopsOnTheSegment()
        {
            using (MainForm form = TestSupport.OpenSample())
            {
                // A term that spans a | can only match inside a whole segment's text, so the hit
                // is the PID segment node.
                ShowDialog(form, "M|DOE").DoFindNext();
                Assert.Equal("PID", Selected(form));
            }
        }

        [Fact]
        public void MatchCaseOnMissesATermInOtherCase()
        {
            using (MainForm form = TestSupport.OpenSample())
            {
                // With MatchCase set, lowercase doe does not reach the DOE components.
                ShowDialog(form, "doe", true).DoFindNext();
                Assert.DoesNotContain("DOE", Selected(form));
            }
        }

        [Fact]
        public void EmptyTermSelectsNothing()
        {
            using (MainForm form = TestSupport.OpenSample())
            {
                // An empty term finds nothing, and opening the sample selects no node either.
                ShowDialog(form, "").DoFindNext();
                Assert.Null(form.EditorTreeView.SelectedNode);
            }
        }

        [Fact]
        public void TermIsSavedFirstInTheProfileAndTheSettingsFile()
        {
            using (MainForm form = TestSupport.OpenSample())
            {
                // The term becomes the first recent search in the profile and is still first after
                // the settings are loaded again.
                ShowDialog(form, "SENDFAC").DoFindNext();
                Assert.Equal("SENDFAC", AppConfig.Instance.ActiveProfile.MostRecentSearch.RecentSearches[0]);
                AppConfig.Instance.LoadConfig("");
                Assert.Equal("SENDFAC", AppConfig.Instance.ActiveProfile.MostRecentSearch.RecentSearches[0]);
            }
        }

        [Fact]
        public void FindDescendsIntoASegmentWhoseOnlyFieldIsBuilt()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".hl7");
            // A message whose NTE segment has one field, 1; opening it replaces the sample's tree,
            // and expanding NTE builds that childless field node.
            File.WriteAllText(path, "MSH|^~\\&|APP\rNTE|1\r");
            using (MainForm form = TestSupport.OpenSample())
            {
                form.OpenMessage(path);
                form.EditorTreeView.Nodes[1].Expand();
                ShowDialog(form, "1").DoFindNext();
                // The hit lands on the field 1.1 1 rather than on the NTE segment, whose text also
                // contains 1.
                Assert.Equal("1.1 1", Selected(form));
            }
        }
    }
}
