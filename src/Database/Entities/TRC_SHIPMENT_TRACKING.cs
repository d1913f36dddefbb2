/*
 * One row of TRC_SHIPMENT_TRACKING, with a property per column; parsers return lists of these and
 * the tracking repository inserts them.
 */
using System;

namespace Database.Entities
{
    public class TRC_SHIPMENT_TRACKING
    {
        public string ORDER_NUMBER { get; set; }
        public string CUSTOMER { get; set; }
        public string WELTAREN_PART_NUMBER { get; set; }
        public string CUST_PART_NUMBER { get; set; }
        public DateTime SCHED_SHIP_DTM { get; set; }
        public short SHIP_QUANTITY { get; set; }
    }
}
