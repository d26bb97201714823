/*
 * A plain data holder that pairs an account container key with two description ID strings and an
 * Int32 minimum quality-check count.
 */
using System;

namespace EldeLio.Models.FsmObjects
{
    public class FsmScheduleItemUnit
    {
        public Int64 AccountContainerPkey { get; set; }

        public string FsmScheduleItemDescriptionID { get; set; }

        public string AdminContainerDescriptionID { get; set; }

        public Int32 MinimumQualityChecks { get; set; }


    }
}
