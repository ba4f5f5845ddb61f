/*
 * Builds the Jet OLE DB connection string for DvrBusiness from a database file path kept in static
 * state. SetDabaseConfig has to run first, because GetConnectionString reads the path each time it
 * is called.
 */
using DataLayer.Data;

namespace DataLayer
{
    public class DatabaseConfig
    {
        private static DatabaseProperty _DatabaseProperty;


        public static void SetDabaseConfig(string databasePath)
        {
            _DatabaseProperty.DatabaseName = databasePath;
        }

        internal static string GetConnectionString()
        {
            _DatabaseProperty.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0" +
                ";Data Source=" + _DatabaseProperty.DatabaseName +
                ";User ID= admin;Jet OLEDB:Database Password=" + string.Empty + ";";
            return _DatabaseProperty.ConnectionString;

        }
    }
}
