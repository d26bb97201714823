using System.Net;
using System.Net.Sockets;

namespace EldeLio.HbUtils
{
    /// <summary>
    /// How a gateway gets its IP settings: by DHCP, or a static address, mask and gateway.
    /// </summary>
    public class DhcpSettings
    {
        public bool IsDhcp { get; set; } = true;
        public string StaticIp { get; set; } = "0.0.0.0";
        public string StaticMask { get; set; } = "255.255.255.0";
        public string StaticGateway { get; set; } = "0.0.0.0";

        private string m_validIp = "0.0.0.0";
        private string m_validMask = "255.255.255.0";
        private string m_validGateway = "0.0.0.0";

        /// <summary>
        /// Refuses addresses that are not dotted IPv4: each goes back to its last valid value.
        /// </summary>
        public void Validate()
        {
            StaticIp = m_validIp = IsIpV4(StaticIp) ? StaticIp.Trim() : m_validIp;
            StaticMask = m_validMask = IsIpV4(StaticMask) ? StaticMask.Trim() : m_validMask;
            StaticGateway = m_validGateway = IsIpV4(StaticGateway) ? StaticGateway.Trim() : m_validGateway;
        }

        private static bool IsIpV4(string text)
        {
            IPAddress address;
            return text != null && text.Trim().Split('.').Length == 4
                && IPAddress.TryParse(text.Trim(), out address) && address.AddressFamily == AddressFamily.InterNetwork;
        }
    }
}
