/*
 * Returns the sales ticket together with a Boolean outcome.
 */
using ElleRio.Sheet;
using System;

namespace ElleRio.Api
{
    public class SaveAndApproveSalesTicketResponse
    {
        public SalesTicket SalesTicket { get; set; }
        public Boolean Result { get; set; }
    }
}
