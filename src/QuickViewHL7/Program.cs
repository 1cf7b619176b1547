using System;
using System.IO;
using System.Windows.Forms;

namespace QuickViewHL7
{
    static class Program
    {
        /// <summary>
        /// Loads the settings, then shows the main window with the message named by the first
        /// argument, if any.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            AppConfig.Instance.LoadConfig(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                Application.CompanyName, Application.ProductName, "QVConfig.xml"));
            var form = new MainForm();
            if (args.Length > 0) form.OpenMessage(args[0]);
            Application.Run(form);
        }
    }
}
