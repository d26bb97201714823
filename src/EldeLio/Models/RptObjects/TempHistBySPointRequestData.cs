/*
 * Requests one point's history between a start date and an end date.
 */
using System;

namespace EldeLio.Models.RptObjects
{
    public class TempHistBySPointRequestData
    {
        public long SPid { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
