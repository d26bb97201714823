/*
 * Declares a class with no members, so it holds no data.
 */
namespace EldeLio.Models.SrcObjects
{
    public class SourceDataResponse
    {
    }
}
