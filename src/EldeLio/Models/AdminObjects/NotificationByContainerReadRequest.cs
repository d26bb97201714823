/*
 * A request model holding a long container key and a boolean flag, with no logic.
 */
namespace EldeLio.Models.AdminObjects
{
    public class NotificationByContainerReadRequest
    {
        public long AdminContainersPkey { get; set; }
        public bool CheckParents { get; set; }
    }
}
