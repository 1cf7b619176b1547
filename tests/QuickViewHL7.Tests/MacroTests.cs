/*
 * Runs MacroDoc and MainForm.RunMacro on macro files written to fresh temporary folders, checking
 * the logged header, the window opened, the inlined includes and how ErrorTrapping is read.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace QuickViewHL7.Tests
{
    public class MacroTests
    {
        /// <summary>
        /// Namespaced header whose ErrorTrapping value string.Format fills in.
        /// </summary>
        private const string Header = "<qvm:header xmlns:qvm='urn:qvm'><qvm:MacroName>Count Segments</qvm:MacroName>"
            + "<qvm:Purpose>Counts the segments</qvm:Purpose><qvm:ErrorTrapping>{0}</qvm:ErrorTrapping></qvm:header>";

        /// <summary>
        /// Each macro gets its own folder with lib.js and look.css beside it, for includes named by
        /// file alone.
        /// </summary>
        private static string WriteMacro(string text)
        {
            string dir = Path.Combine(Path.GetTempPath(), "qvmacro-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "lib.js"), "var count = 0;");
            File.WriteAllText(Path.Combine(dir, "look.css"), "body { margin: 0; }");
            string path = Path.Combine(dir, "macro.html");
            File.WriteAllText(path, text);
            return path;
        }

        private static string Log(MainForm form)
        {
            // Searches nested controls for the name textLog, so the test relies on that name.
            return form.Controls.Find("textLog", true)[0].Text;
        }

        [Fact]
        public void RunMacroLogsTheHeaderAndOpensItsWindowOnlyWhenTheHeaderIsRead()
        {
            using (MainForm form = TestSupport.OpenSample())
            {
                form.RunMacro(WriteMacro("<html>" + string.Format(Header, "C") + "</html>"));
                Assert.Contains("Header ok", Log(form));
                Assert.Contains("Count Segments", Log(form));
                Assert.Contains("Counts the segments", Log(form));
                Assert.Equal("Count Segments", form.OwnedForms.Single().Text);

                // A page without a header logs the failure and opens no second window.
                form.RunMacro(WriteMacro("<html><body></body></html>"));
                Assert.Contains("Failed; No qvm:header section found", Log(form));
                Assert.Single(form.OwnedForms);
            }
        }

        [Fact]
        public void IncludesBesideTheMacroAreInlinedAndMissingOnesAddNothing()
        {
            string includes = "<qvm:includes xmlns:qvm='urn:qvm'><qvm:include name='lib.js' type='js'/>"
                + "<qvm:include name='look.css' type='css'/><qvm:include name='gone.js' type='js'/></qvm:includes>";
            var macro = new MacroDoc(WriteMacro("<html>" + includes + "<body></body></html>"));
            // Each include found becomes a script or style block in order; gone.js is missing and
            // adds nothing, and the includes element itself is not in the output.
            Assert.Equal("<html>\n<script type=\"text/javascript\">\nvar count = 0;\n</script>\n"
                + "\n<style type=\"text/css\">\nbody { margin: 0; }\n</style>\n<body></body></html>", macro.InsertIncludes());
        }

        [Fact]
        public void ErrorTrappingKeepsBAndIInAnyCaseAndMakesAnythingElseC()
        {
            foreach (var pair in new[] { "b:B", "I:I", "x:C" })
            {
                var macro = new MacroDoc { MacroSource = "<html>" + string.Format(Header, pair.Split(':')[0]) };
                Assert.True(macro.ExtractMacroHeader());
                Assert.Equal(pair.Split(':')[1], macro.ErrorTrapping);
            }
        }
    }
}
