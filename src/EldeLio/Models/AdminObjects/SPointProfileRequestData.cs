/*
 * Carries an account container key and a SelectableOnly flag, false by default.
 */
namespace EldeLio.Models.AdminObjects
{
    public class SPointProfileRequestData
    {
        public long AccountContainerPkey { get; set; }
        public bool SelectableOnly { get; set; }
    }
}
