/*
 * Reads the configuration into GlbSettings before any form exists, so the form started here finds
 * the connection and debug flag already set.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace PragmaSQL_STRLyginimas
{
    static class Program
    {
        public const string AppName = "Struktūrų lyginimas";

        [STAThread]
        static void Main()
        {
            ReadSettings();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FLyginimas());
        }

        internal static void ReadSettings()
        {
            GlbSettings.SqlConn = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["SqlConn"].ConnectionString);
            // Both entries are required: a missing SqlConn throws when its ConnectionString is
            // read, and bool.Parse throws unless DebugMode is "true" or "false" in any case.
            GlbSettings.DebugMode = bool.Parse(ConfigurationManager.AppSettings["DebugMode"]);
        }
    }
}
