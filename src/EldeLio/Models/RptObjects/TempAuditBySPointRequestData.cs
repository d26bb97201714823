/*
 * Requests audit data for a list of point keys, on one date, over a given number of hours.
 */
using System;
using System.Collections.Generic;

namespace EldeLio.Models.RptObjects
{
    public class TempAuditBySPointRequestData
    {
        public List<long> SPPkeyList { get; set; }
        public DateTime ReqDate { get; set; }
        public int MaxHours { get; set; }
    }
}
