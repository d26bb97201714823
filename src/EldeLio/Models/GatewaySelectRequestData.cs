/*
 * Request model with two optional date bounds, both null until a caller sets them.
 */
using System;

namespace EldeLio.Models
{
    public class GatewaySelectRequestData
    {
        public DateTime? GreaterThanDate { get; set; }
        public DateTime? LessThanDate { get; set; }

        public GatewaySelectRequestData()
        {
            GreaterThanDate = null;
            LessThanDate = null;
        }
    }
}
