/*
 * Declares an empty class with no fields, properties or methods.
 */
namespace EldeLio.Models.FsmObjects
{
    public class FsmActionableHistory
    {
    }
}
