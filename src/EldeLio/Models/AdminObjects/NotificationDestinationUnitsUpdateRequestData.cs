/*
 * Request carrying the unit links for one notification destination, identified by its PKey.
 */
using System.Collections.Generic;

namespace EldeLio.Models.AdminObjects
{
    public class NotificationDestinationUnitsUpdateRequestData
    {
        public long NotificationDestinationPKey { get; set; }
        public List<NotificationDestinationUnit> NotificationDestinationUnits { get; set; }
    }
}
