/*
 * Holds process-wide settings that Program.ReadSettings fills: the parsed connection string and a
 * debug flag. NiceConn needs ReadSettings to have run first.
 */
using System.Data.SqlClient;

namespace PragmaSQL_STRLyginimas
{
    static class GlbSettings
    {
        public static SqlConnectionStringBuilder SqlConn;
        public static string BP = "";
        public static bool DebugMode = false;

        public static string NiceConn
        {
            get { return SqlConn.DataSource + " / " + SqlConn.InitialCatalog; }
        }
    }
}
