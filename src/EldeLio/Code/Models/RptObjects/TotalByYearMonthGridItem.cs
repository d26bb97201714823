namespace EldeLio.Code.Models.RptObjects
{
    internal class TotalByYearMonthGridItem
    {
    }
}
