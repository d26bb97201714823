/*
 * Declares a class with no members, so it holds no data.
 */
namespace EldeLio.Models.Tdl
{
    public class TdlLogReadRequestData
    {
    }
}
