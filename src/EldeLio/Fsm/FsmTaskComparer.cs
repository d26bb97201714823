using System.Collections.Generic;
using EldeLio.Models.FsmObjects;
using EldeLio.Utils;

namespace EldeLio.Fsm
{
    /// <summary>
    /// Orders by time frame with values 0 and 1 swapped, so 1 comes before 0; equal frames are
    /// ordered by task description id.
    /// </summary>
    public class FsmTaskComparer : IComparer<FsmScheduleTask>
    {
        public int Compare(FsmScheduleTask t1, FsmScheduleTask t2)
        {
            if (t1.TimeFrame == t2.TimeFrame)
            {
                return SemiNumericComparer.CompareNumStrings(t1.TaskDescriptionID, t2.TaskDescriptionID);
            }

            int i1= (int) t1.TimeFrame;
            int i2= (int) t2.TimeFrame;

            if (i1 == 0 || i1 == 1)
            {
                // 1st= Asap, 2nd= next transaction asap
                // regardless of task order, give least importance to this task in order
                // to keep this tasks in a FIFO order. If task order is important, it
                // must be treated properly.
                i1= 1-i1;
            }
            if (i2 == 0 || i2 == 1)
            {
                // 1st= Asap, 2nd= next transaction asap
                // regardless of task order, give least importance to this task in order
                // to keep this tasks in a FIFO order. If task order is important, it
                // must be treated properly.
                i2= 1-i2;
            }

            return i1.CompareTo(i2);
        }
    }
}
