/*
 * Maps a customer part number to the WELTAREN part number stored in MST_JDE_PART, over the
 * connection that the base class opened.
 */
using Npgsql;

namespace Database.Repositories
{
    public class MstJdePartRepository : Repository
    {
        public MstJdePartRepository() { }

        public string FindWELTARENPartNumber(string CustomerPartNumber)
        {
            using (var Command = new NpgsqlCommand("SELECT WELTAREN_PART_NUMBER FROM MST_JDE_PART WHERE CUST_PART_NUMBER = @CustPart", Connection))
            {
                Command.Parameters.AddWithValue("CustPart", CustomerPartNumber);
                // With no matching row, or a NULL column, the as cast yields null, so callers get
                // null for an unknown part.
                return Command.ExecuteScalar() as string;
            }
        }
    }
}
