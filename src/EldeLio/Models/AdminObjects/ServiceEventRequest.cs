/*
 * Request for the service events of one device between a start date and an end date.
 */
using System;

namespace EldeLio.Models.AdminObjects
{
    public class ServiceEventRequest
    {
        public long DeviceID { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
