namespace QuickViewHL7.DBSetup
{
    /// <summary>
    /// A named folder of HL7 messages, kept in the settings profile.
    /// </summary>
    public class HL7BucketItem
    {
        public string BucketName;
        public string BucketPath;

        public HL7BucketItem()
        {
        }

        public HL7BucketItem(string bucketName, string bucketPath)
        {
            BucketName = bucketName;
            BucketPath = bucketPath;
        }
    }
}
