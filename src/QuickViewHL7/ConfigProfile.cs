using System.Collections.Generic;
using QuickViewHL7.DBSetup;
namespace QuickViewHL7
{
    /// <summary>
    /// The settings that AppConfig reads from and writes to the settings file.
    /// </summary>
    public class ConfigProfile
    {
        public List<HL7BucketItem> HL7Buckets = new List<HL7BucketItem>();
        public string DefaultBucket;
        public bool EnableMacros;
        public SearchContext MostRecentSearch = new SearchContext();
    }
}
