using Common.Configurations;
using Npgsql;
using System;

namespace Database.Repositories
{
    public class MstJdePartRepository : IDisposable
    {
        private NpgsqlConnection Connection;

        public MstJdePartRepository()
        {
            Connection = new NpgsqlConnection(ConfigurationManager.GetEdiExporterSettings().ConnectionString);
            Connection.Open();
        }

        public string FindWELTARENPartNumber(string CustomerPartNumber)
        {
            using (var Command = new NpgsqlCommand("SELECT WELTAREN_PART_NUMBER FROM MST_JDE_PART WHERE CUST_PART_NUMBER = @CustPart", Connection))
            {
                Command.Parameters.AddWithValue("CustPart", CustomerPartNumber);
                return Command.ExecuteScalar() as string;
            }
        }

        public void Dispose()
        {
            Connection?.Dispose();
            Connection = null;
        }
    }
}
