using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Data.Sqlite;
using Xunit;

// Both programs write results.ini into the folder they run from, and the IIS stand-in is chosen by APPHOST_CONFIG.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IIS_DB.Tests
{
    // Each test works on its own copy of the IIS stand-in's applicationHost.config.
    public abstract class PanelTest : IDisposable
    {
        protected readonly string strWork = Directory.CreateTempSubdirectory("iisdb").FullName;

        protected PanelTest()
        {
            File.Copy(Path.Combine(AppContext.BaseDirectory, "applicationHost.config"), ConfigPath);
            // This variable is process-wide, which is why tests must not run in parallel.
            Environment.SetEnvironmentVariable("APPHOST_CONFIG", ConfigPath);
        }

        protected string ConfigPath
        {
            get { return Path.Combine(strWork, "applicationHost.config"); }
        }

        public void Dispose()
        {
            Directory.Delete(strWork, true);
        }

        // Starts the program's Main with the argument as its user does; answers what it wrote to results.ini, null for nothing.
        private static string Run(string strProgram, string[] args)
        {
            string strResults = Path.Combine(AppContext.BaseDirectory, "results.ini");
            // Removing the previous run's file first means a stale result is never read as this
            // run's output, and a missing file shows the program wrote nothing.
            File.Delete(strResults);
            // The arguments array is wrapped in object[] because Main takes the whole string[] as
            // its single parameter.
            Assembly.Load(strProgram).EntryPoint.Invoke(null, new object[] { args });
            return File.Exists(strResults) ? File.ReadAllText(strResults) : null;
        }

        protected static string DirIIS(params string[] args)
        {
            return Run("DirIIS_Batch", args);
        }

        protected static string IISdb(params string[] args)
        {
            return Run("IISdbInterface", args);
        }

        // IISdbInterface 5 with an ftp user of its own, a domain and a default document.
        protected static string CreateSite(string strName)
        {
            return IISdb("5&" + strName + "&u_" + strName + "&pw&D:\\web\\" + strName + "&&asp&&4&DefaultAppPool&0&0&" + strName + ".com&index.html&&&&&&&&false");
        }

        protected XElement Site(string strName)
        {
            // The config is reloaded on every call so the result reflects what the program last
            // wrote; null when no site matches.
            foreach (XElement site in XDocument.Load(ConfigPath).Root.Element("system.applicationHost").Element("sites").Elements("site"))
            {
                if ((string)site.Attribute("name") == strName)
                {
                    return site;
                }
            }
            return null;
        }

        protected XElement Location(string strPath)
        {
            foreach (XElement location in XDocument.Load(ConfigPath).Root.Elements("location"))
            {
                if ((string)location.Attribute("path") == strPath)
                {
                    return location;
                }
            }
            return null;
        }

        // A database made from the panel's schema, holding the rows that strSql inserts.
        protected string NewDatabase(string strSql = "")
        {
            string strDb = Path.Combine(strWork, "panel.mdb");
            // Pooling=False lets the file close when the connection is disposed, so Dispose can
            // delete the work folder.
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + strDb + ";Pooling=False"))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                // The schema script runs first, so the rows in strSql go into tables it has
                // already created.
                command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "welmevan.sql")) + strSql;
                command.ExecuteNonQuery();
            }
            return strDb;
        }
    }
}
