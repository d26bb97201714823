/*
 * Pairs a gateway's GPDetails with an HBContainer for one list row.
 */
using EldeLio.Models.AdminObjects;

namespace EldeLio.Models.RptObjects
{
    public class GatewaysListItem
    {
        public GPDetails GPDetails { get; set; }
        public HBContainer Container { get; set; }
    }
}
