/*
 * Declares a class with no members, so it holds no data.
 */
namespace EldeLio.Models.FsmObjects
{
    public class FsmScheduleItemsReadRequest
    {
    }
}
