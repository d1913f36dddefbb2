/*
 * Each repository reads the connection string from the settings file and opens its own PostgreSQL
 * connection in its constructor; Dispose closes it.
 */
using Common.Configurations;
using Npgsql;
using System;

namespace Database.Repositories
{
    public abstract class Repository : IDisposable
    {
        protected NpgsqlConnection Connection;

        protected Repository()
        {
            Connection = new NpgsqlConnection(ConfigurationManager.GetEdiExporterSettings().ConnectionString);
            Connection.Open();
        }

        public void Dispose()
        {
            Connection?.Dispose();
            // Clearing the field makes a second Dispose do nothing.
            Connection = null;
        }
    }
}
