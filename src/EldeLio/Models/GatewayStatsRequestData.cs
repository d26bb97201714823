/*
 * Request model for gateway statistics, with optional date bounds, a list of gateway IDs and a
 * totals-only flag.
 */
using System;
using System.Collections.Generic;

namespace EldeLio.Models
{
    public class GatewayStatsRequestData
    {
        public DateTime? GreaterThanDate { get; set; }
        public DateTime? LessThanDate { get; set; }
        public List<long> GatewayIDList { get; set; }
        public bool TotalsOnly { get; set; }

        public GatewayStatsRequestData()
        {
            GreaterThanDate = null;
            LessThanDate = null;
            // The list starts empty, never null, so callers can Add IDs straight away; TotalsOnly
            // defaults to false.
            GatewayIDList = new List<long>();
            TotalsOnly = false;
        }
    }
}
