namespace EldeLio.Models.FsmObjects
{
    /// <summary>
    /// Declares a class with no members, so it holds no data.
    /// </summary>
    public class FsmScheduleTasksUserGroupReadRequest
    {
    }
}
