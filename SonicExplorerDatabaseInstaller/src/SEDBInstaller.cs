using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration;
using System.Configuration.Install;
using System.IO;

namespace SonicExplorerDatabaseInstaller
{
    [RunInstaller(true)]
    public class SEDBInstaller : Installer
    {
        public SEDBInstaller()
        {
            this.Committed += new InstallEventHandler(MyInstaller_Committed);
            this.Committing += new InstallEventHandler(MyInstaller_Committing);
        }

        #region Public_Methods
        public static void Main()
        {
            // Console should never show since never run main
            Console.WriteLine("Usage : installutil.exe Installer.exe ");
        }

        // Overrides the install method to set database connections on install
        // Executes before comitted event
        public override void Install(IDictionary savedState)
        {
            // Continue with normal installation
            base.Install(savedState);

            // Rewrite SE connection strings
            SetConectionStrings();

        }
        #endregion
        #region Private_Methods
        // Gets called after the committing event
        private static void MyInstaller_Committed(object sender, InstallEventArgs e)
        {
            Console.WriteLine("Sonic Explorer database install complete.");
        }

        // Gets called before the committed event
        private static void MyInstaller_Committing(object sender, InstallEventArgs e)
        {
            Console.WriteLine("Committing Sonic Explorer database install...");
        }

        // Writes all connection strings to point to the correct Program Data folder.
        private void SetConectionStrings()
        {
            // Get Program Data\Midafen\SonicExplorer from the system to handle differences in Windows versions
            string commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string slash = @"\";
            if (commonAppData.EndsWith(@"\"))
            {
                slash = string.Empty;
            }

            String progData = commonAppData + slash + @"Midafen\SonicExplorer";

            string exePath = Path.GetDirectoryName(Context.Parameters["assemblypath"]);
            if (exePath != null)
            {
                Configuration config = ConfigurationManager.OpenExeConfiguration(Path.Combine(exePath, "SonicExplorer.exe"));

                string mcConnectionString = progData + @"\Devices\Global\Configuration\MeasCon.db";


                foreach (ConnectionStringSettings connectStr in config.ConnectionStrings.ConnectionStrings)
                {
                    String newConnectString = connectStr.ConnectionString;

                    // Modify only SE database install
                    if (newConnectString.Contains(@"MeasCon.db"))
                    {
                        int startIndex = newConnectString.ToUpper().IndexOf("\"");
                        int endIndex = newConnectString.ToUpper().IndexOf("\"", startIndex + 1);

                        newConnectString = newConnectString.Substring(0, startIndex + 1) + mcConnectionString
                            + newConnectString.Substring(endIndex);
                        connectStr.ConnectionString = newConnectString;
                    }
                }

                // Write changes
                config.Save();
            }
        }
        #endregion
    }
}
