/*
 * Wraps a GatewayState so that list items can carry a gateway's state.
 */
namespace EldeLio.Models.RptObjects
{
    public class GPDetails
    {
        public GatewayState GWState { get; set; }
    }
}
