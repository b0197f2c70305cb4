/*
 * Carries one held ticket: its document, store, station and ticket identifiers, the customer and
 * category code, sales rep, user, a manager flag, and the loyalty engine Cart attached to it.
 */
using lorlaVel.Connectors.LoyaltyEngine;

namespace POSLibrary.Models
{
    public class HoldTicket
    {
        public string DOC_ID { get; set; }

        public string STORE_ID { get; set; }

        public string STATION_ID { get; set; }

        public string TICKET_NO { get; set; }

        public string CUST_NO { get; set; }

        public string CustomerCategoryCode { get; set; }

        public string SLS_REP { get; set; }

        public bool IsManager { get; set; }

        public string USR_ID { get; set; }

        public Cart lorlaVelCart { get; set; }
    }
}
