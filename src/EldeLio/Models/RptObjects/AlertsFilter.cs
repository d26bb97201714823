/*
 * Declares a class with no members, so it holds no data.
 */
namespace EldeLio.Models.RptObjects
{
    public class AlertsFilter
    {
    }
}
