namespace EldeLio.Models.FsmObjects
{
    public class FsmScheduleTask
    {
        /// <summary>
        /// 0 as soon as possible, 1 at the next transaction as soon as possible, then later frames.
        /// </summary>
        public enum ETimeFrame
        {
            Asap,
            NextTransactionAsap,
            SameDay,
            SameWeek
        }

        public ETimeFrame TimeFrame { get; set; }
        public string TaskDescriptionID { get; set; }
    }
}
