/*
 * Declares an empty class with no fields, properties or methods.
 */
namespace EldeLio.Models.AdminObjects
{
    public class DeviceConfigLogCreateResponseData
    {
    }
}
