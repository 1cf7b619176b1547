using System;
using System.IO;
using Xunit;

// Windows Forms wants one window at a time here.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuickViewHL7.Tests
{
    static class TestSupport
    {
        /// <summary>
        /// Points the shared settings at a new temporary file before anything saves there.
        /// </summary>
        public static string UseTemporaryConfig()
        {
            string path = Path.Combine(Path.GetTempPath(), "qvtests-" + Guid.NewGuid().ToString("N"), "QVConfig.xml");
            AppConfig.Instance.LoadConfig(path);
            return path;
        }

        public static MainForm OpenSample()
        {
            UseTemporaryConfig();
            var form = new MainForm();
            form.Show();
            form.OpenMessage(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ADT_A01.hl7"));
            return form;
        }
    }
}
