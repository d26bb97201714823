/*
 * Declares an empty internal class that has no fields or methods.
 */
namespace EldeLio.Models
{
	internal class ChartSeries
	{
	}
}
