/*
 * Keeps one shared configuration profile for the application and moves it between memory and an
 * XML file with XmlSerializer. LoadConfig reads the file into ActiveProfile. On a missing or
 * unreadable file it falls back to SetDefaultConfig, which builds a fresh profile, pulls buckets
 * from a legacy .cfg file beside the executable, picks a default path if none is set, and saves.
 * PathConfig is shared state: LoadConfig and SaveConfig replace it only when given a non-empty
 * path, so later calls with an empty string reuse the last path.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using QuickViewHL7.DBSetup;
namespace QuickViewHL7
{
    public sealed class AppConfig
    {
        private string PathConfig;
        public ConfigProfile ActiveProfile;
        /// <summary>
        /// Created eagerly with an empty path, so ActiveProfile stays null until LoadConfig runs.
        /// </summary>
        private static AppConfig instance = new AppConfig();

        public static AppConfig Instance
        {
            get { return instance; }
        }
        private AppConfig() : this("")
        {
  
        }

        private AppConfig(string ConfigPath)
        {
            PathConfig = ConfigPath;
        }

        public void LoadConfig(string ConfigPath)
        {
            // An empty argument keeps the current path; a null argument throws
            // NullReferenceException on Length.
            if (ConfigPath.Length > 0) PathConfig = ConfigPath;
            if (File.Exists(PathConfig))
            {
                try
                {
                    var serializer = new XmlSerializer(typeof(ConfigProfile));
                    using (var rdr = new FileStream(PathConfig, FileMode.Open))
                        ActiveProfile = (ConfigProfile)serializer.Deserialize(rdr);
                }
                catch (Exception ex)
                {
                    // A file that fails to deserialize is replaced, because the defaults are saved
                    // over it at the same path.
                    Console.Write("Error deserializing app config: {0}", ex.Message);
                    SetDefaultConfig();
                }
            }
            else
            {
                SetDefaultConfig();
            }
        }

        public void SaveConfig(string ConfigPath)
        {
            if (ConfigPath.Length > 0) PathConfig = ConfigPath;
            if (!string.IsNullOrEmpty(PathConfig))
            {
                var configFile = new FileInfo(PathConfig);
                // StreamWriter does not create folders, so a missing parent directory is made
                // first.
                if (!configFile.Exists)
                {
                    var dir = new DirectoryInfo(configFile.DirectoryName);
                    if (!dir.Exists) dir.Create();
                }
                var serializer = new XmlSerializer(typeof(ConfigProfile));
                using (TextWriter wr = new StreamWriter(PathConfig))
                    serializer.Serialize(wr,ActiveProfile);
            }
        }

        private void SetDefaultConfig()
        {
            ActiveProfile = new ConfigProfile();

            // Import any old config if present
            ImportOldConfig();

            // Ensure we have a save path
            if (string.IsNullOrEmpty(PathConfig))
            {
                // The default location is CommonApplicationData, then CompanyName, then
                // ProductName, then QVConfig.xml, all taken from the running application.
                PathConfig = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData)
                        + @"\" + Application.CompanyName + @"\" + Application.ProductName + @"\" + "QVConfig.xml";
                Console.WriteLine(PathConfig);
            }

            try
            {
                ActiveProfile.EnableMacros = true;
                SaveConfig("");
            }
            catch (Exception ex)
            {
                // A save failure is only reported; the default profile stays in memory and the
                // application carries on.
                MessageBox.Show(string.Format("Could not create application configuration file\nusing path: \"{0}\"\n\nError was: {1}",PathConfig,ex.Message), 
                    "Error Creating Configuration File",MessageBoxButtons.OK);
            }
        }

        private void ImportOldConfig()
        {
            try
            {
                
                // The legacy file sits beside the executable: a lowercased path such as
                // c:\apps\qv.exe becomes c:\apps\qv.cfg.
                var oldConfigName = Application.ExecutablePath.ToLower().Replace(".exe", ".cfg");
                var fileInfo = new FileInfo(oldConfigName);
                if (fileInfo.Exists)
                {
                    var xmlDoc = new XmlDocument();
                    // With no resolver, external DTDs and entities in the legacy file are not
                    // fetched.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(fileInfo.FullName);

                    // Matches HL7BucketItem at any depth. Items lacking a non-empty BucketName or
                    // BucketPath child are skipped, and if a child appears twice the last one
                    // wins.
                    var buckets = xmlDoc.DocumentElement.SelectNodes("//HL7BucketItem");
                    string bktName, bktPath;
                    if (buckets != null && buckets.Count > 0)
                    {
                        foreach (XmlNode bkt in buckets)
                        {
                            bktName = "";
                            bktPath = "";
                            foreach (XmlNode nd in bkt.ChildNodes)
                            {
                                if (nd.Name == "BucketName") bktName = nd.InnerText;
                                if (nd.Name == "BucketPath") bktPath = nd.InnerText;
                            }
                            if (!string.IsNullOrEmpty(bktName) && !string.IsNullOrEmpty(bktPath))
                            {
                                // Create new bucket item and add to project HL7Buckets
                                ActiveProfile.HL7Buckets.Add(new HL7BucketItem(bktName,bktPath));
                            }
                        }
                    }

                    buckets = xmlDoc.DocumentElement.SelectNodes("//DefaultBucket");
                    string defaultBucket;
                    if (buckets != null && buckets.Count > 0)
                    {
                        // Only the first DefaultBucket is used, and an empty value keeps the
                        // profile's default.
                        defaultBucket = buckets[0].InnerText;
                        if (!string.IsNullOrEmpty(defaultBucket)) ActiveProfile.DefaultBucket = defaultBucket;
                    }
                }
            } catch (Exception ex)
            {
                // Errors are only logged, so buckets imported before the failure stay in the
                // profile.
                Console.WriteLine("Could not retrieve version 1.3 configuration file.\n" + ex.Message);
            }
        }

    }
}
