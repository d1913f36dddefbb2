using Common.Configurations;
using Npgsql;
using System.Collections.Generic;

namespace EdiExporter.Tests
{
    /// <summary>
    /// Runs any SQL, including several statements separated by semicolons, against the database
    /// named in the settings file. Returns each result row as its values joined by pipes;
    /// statements that return no rows give an empty list.
    /// </summary>
    public static class TestDatabase
    {
        public static List<string> Execute(string Sql)
        {
            var Rows = new List<string>();
            using (var Connection = new NpgsqlConnection(ConfigurationManager.GetEdiExporterSettings().ConnectionString))
            using (var Command = new NpgsqlCommand(Sql, Connection))
            {
                Connection.Open();
                using (var Reader = Command.ExecuteReader())
                {
                    while (Reader.Read())
                    {
                        var Values = new object[Reader.FieldCount];
                        // A NULL arrives as DBNull, whose text is empty, so it shows as nothing
                        // between pipes, e.g. "PV-7001|PRIVIBEX||PX 100-A".
                        Reader.GetValues(Values);
                        Rows.Add(string.Join("|", Values));
                    }
                }
            }
            return Rows;
        }
    }
}
