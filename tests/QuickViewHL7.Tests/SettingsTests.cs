/*
 * Round-trips AppConfig.Instance through a temporary file: loading a missing path writes defaults,
 * then a bucket and a search string are saved and must survive a reload.
 */
using System.IO;
using QuickViewHL7.DBSetup;
using Xunit;

namespace QuickViewHL7.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void MissingFileGetsDefaultsAndSavedSettingsComeBack()
        {
            string path = TestSupport.UseTemporaryConfig();
            Assert.True(File.Exists(path));
            Assert.True(AppConfig.Instance.ActiveProfile.EnableMacros);

            AppConfig.Instance.ActiveProfile.HL7Buckets.Add(new HL7BucketItem("Inbox", "/data/inbox"));
            AppConfig.Instance.ActiveProfile.MostRecentSearch.SearchString = "PID";
            AppConfig.Instance.SaveConfig("");
            // Clearing the profile makes the later asserts read values loaded from the file, not
            // those still in memory.
            AppConfig.Instance.ActiveProfile = null;
            AppConfig.Instance.LoadConfig(path);

            HL7BucketItem bucket = AppConfig.Instance.ActiveProfile.HL7Buckets[0];
            Assert.Equal("Inbox", bucket.BucketName);
            Assert.Equal("/data/inbox", bucket.BucketPath);
            Assert.Equal("PID", AppConfig.Instance.ActiveProfile.MostRecentSearch.SearchString);
        }
    }
}
