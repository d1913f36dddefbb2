/*
 * Inserts parsed shipments into TRC_SHIPMENT_TRACKING, one parameterised INSERT per shipment, all
 * inside a single transaction per call.
 */
using Database.Entities;
using Npgsql;
using System;
using System.Collections.Generic;

namespace Database.Repositories
{
    public class TrcShipmentTrackingRepository : Repository
    {
        public TrcShipmentTrackingRepository() { }

        public void InsertShipments(List<TRC_SHIPMENT_TRACKING> Shipments)
        {
            // Every insert joins this transaction. If any insert throws, the using block disposes
            // it uncommitted and the whole batch is rolled back, so a file is never recorded in
            // part.
            using (var Transaction = Connection.BeginTransaction())
            {
                foreach (var Shipment in Shipments)
                {
                    using (var Command = new NpgsqlCommand("INSERT INTO TRC_SHIPMENT_TRACKING (ORDER_NUMBER, CUSTOMER, WELTAREN_PART_NUMBER, CUST_PART_NUMBER, SCHED_SHIP_DTM, SHIP_QUANTITY) " +
                        "VALUES (@OrderNumber, @Customer, @WeltarenPart, @CustPart, @ShipDate, @Quantity)", Connection, Transaction))
                    {
                        // A null string is sent as DBNull.Value so it is stored as SQL NULL;
                        // Privibex rows, for example, carry no WELTAREN part number.
                        Command.Parameters.AddWithValue("OrderNumber", (object)Shipment.ORDER_NUMBER ?? DBNull.Value);
                        Command.Parameters.AddWithValue("Customer", (object)Shipment.CUSTOMER ?? DBNull.Value);
                        Command.Parameters.AddWithValue("WeltarenPart", (object)Shipment.WELTAREN_PART_NUMBER ?? DBNull.Value);
                        Command.Parameters.AddWithValue("CustPart", (object)Shipment.CUST_PART_NUMBER ?? DBNull.Value);
                        // The date and quantity are value types and can never be null, so they
                        // need no DBNull guard.
                        Command.Parameters.AddWithValue("ShipDate", Shipment.SCHED_SHIP_DTM);
                        Command.Parameters.AddWithValue("Quantity", Shipment.SHIP_QUANTITY);
                        Command.ExecuteNonQuery();
                    }
                }
                // Runs even for an empty list, committing a transaction that inserted nothing.
                Transaction.Commit();
            }
        }
    }
}
