/*
 * Pairs a point's SPDetails with an HBContainer for one list row.
 */
using EldeLio.Models.AdminObjects;

namespace EldeLio.Models.RptObjects
{
    public class SPointListItem
    {
        public SPDetails SPDetails { get; set; }
        public HBContainer Container { get; set; }
    }
}
