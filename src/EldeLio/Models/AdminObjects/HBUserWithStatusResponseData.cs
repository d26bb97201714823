/*
 * Pairs a user with a description and a last access date. User starts as a new HBUser, and the
 * date starts one day after DateTime.MinValue.
 */
using System;

namespace EldeLio.Models.AdminObjects
{
    public class HBUserWithStatusResponseData
    {
        public HBUser User { get; set; }
        public string CDescription { get; set; }
        public DateTime SLastAccessDate { get; set; }

        public HBUserWithStatusResponseData()
        {
            User = new HBUser();
            DateTime dt1 = DateTime.MinValue;
            SLastAccessDate = dt1.AddDays(1);
        }
    }
}
