/*
 * Creates the entity context for the measurement database and appends activity records to it.
 * GetNewMeasConEntities2Context normally uses the configured connection string. When RuntimePrefs
 * returns false, it uses instead a SQLite connection string that GetDevConnectionString builds
 * around a database file found relative to the running executable.
 */
using System;
using System.Linq;
using HealthCareDataModel;

namespace WPF.PL.WPFMain.MainUtils
{
    public static class DataBaseUtils
    {
        static public MeasConEntities2 GetNewMeasConEntities2Context()
        {
            string result = System.Configuration.ConfigurationManager.ConnectionStrings["MeasConEntities2"].ConnectionString;
            if (PrireRia.Utils.Preferences.RuntimePrefs() == false)
            {
                // pretext opens the quoted data source and posttext closes it, so the located file
                // path ends up between them.
                result = GetDevConnectionString("metadata=res://*/HealthCareTests.csdl|res://*/HealthCareTests.ssdl|res://*/HealthCareTests.msl;provider=System.Data.SQLite;provider connection string='data source=\"", "\"'");                
            }
            return new MeasConEntities2(result);
        }

        static public void WriteToActivity(MeasConEntities2 MCE, String username, String message, String metername)
        {
            try
            {


                // A new Id is one above the current maximum, or 2 when the table is empty; with a
                // highest Id of 7 the new row gets 8.
                long maxActivityNo = 1;
                if (MCE.Activities.Count() > 0)
                {
                    maxActivityNo = MCE.Activities.Max(act => act.Id);
                }

                MCE.AddToActivities(new Activity()
                {
                    Id = maxActivityNo + 1,
                    User = username,
                    Data = message,
                    Date = System.DateTime.Now,
                    Meter = metername
                });

                MCE.SaveSonicChanges();
            }
            catch (Exception ex)
            {

                // Any failure in counting, adding or saving is logged here and not rethrown, so
                // callers get no sign of it.
                PrireRia.Utils.Utils.WriteException(ex, "");
            }
        }
        public static string GetDevConnectionString(string pretext, string posttext)
        {
            
            string path = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            
            // find the SonicExplorer directory tree 
            if (path != null)
            {
                System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(path);
                // The walk stops at the child of the SonicExplorer folder, and the two Parent
                // steps below then reach the folder above SonicExplorer: from
                // X\SonicExplorer\bin\Debug the result is X\Resources\SQL\MeasCon.db.
                while (dir.Parent != null)
                {
                    if (dir.Parent.Name == "SonicExplorer") break;
                    dir = dir.Parent;
                }
                dir = dir.Parent;
                // If no SonicExplorer folder is found, the walk ends at the drive root and dir
                // becomes null, so path keeps the executable's directory.
                if (dir != null) dir = dir.Parent;

                if (dir != null) path = dir.FullName + @"\Resources\SQL\MeasCon.db";

                path = pretext + path + posttext;

            }

            return path;
        }
    }
}
