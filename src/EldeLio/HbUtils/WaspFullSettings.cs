/*
 * Carries the Wi-Fi and IP settings that the phone pushes to one gateway, and turns them into BLE
 * advertisement strings. The expected order is: InitializeWaspAddressFilter sets the target,
 * Validate trims texts and resets bad addresses, AreSettingsValid gathers translated problems, and
 * BuildConfigPackets fixes the packet order. BuildCfgStartBroadcastString then announces how many
 * packets follow, and BuildCfgAdvertisementString is called once per list index to frame each
 * packet. Keep the settings unchanged between these calls, because the count and the packets are
 * built from them separately.
 */
using System;
using System.Collections.Generic;
using EldeLio.Models.RptObjects;
using EldeLio.Utils;

namespace EldeLio.HbUtils
{
    /// <summary>
    /// A gateway's Wi-Fi settings as the phone sends them over BLE advertising. Each setting
    /// travels as one packet that names its gateway config item. Advertised strings:
    /// - start: "{filter}:S:{packet count}"
    /// - packet: "{filter}:{number from 1}:{config item id}:{value}"
    /// where the filter is the target gateway's address in plain hex, so that only it takes them.
    /// </summary>
    public class WaspFullSettings
    {
        /// <summary>
        /// Bit tested by HasFeature; BuildConfigPackets sends it to the FlagWifiDisconnect item as
        /// "1" or "0".
        /// </summary>
        public const uint FeatureDisconnect = 1u;

        /// <summary>
        /// PacketName is a translated label for display only; the advertised string carries only
        /// Item, as a number, and Value.
        /// </summary>
        public class CfgPacket
        {
            public string PacketName { get; set; }
            public EGatewayConfigItems Item { get; set; }
            public string Value { get; set; }
        }

        public string WaspAddrFilter { get; set; } = string.Empty;
        public string Ssid { get; set; } = string.Empty;
        public string Pass { get; set; } = string.Empty;
        /// <summary>
        /// Sent as its integer value, so renumbering EWifiAuthType changes what the gateway
        /// receives.
        /// </summary>
        public GatewayConfig.EWifiAuthType SecurityType { get; set; } = GatewayConfig.EWifiAuthType.Wpa2Psk;
        /// <summary>
        /// Minutes between uploads.
        /// </summary>
        public int SendInterval { get; set; } = 15;
        public uint Features { get; set; }
        public DhcpSettings IpSettings { get; set; } = new DhcpSettings();

        public void InitializeWaspAddressFilter(long deviceAddress)
        {
            // The filter leads every advertised string; while it is empty, AreSettingsValid
            // reports that no gateway is selected.
            WaspAddrFilter = AddressUtils.LongToHex(deviceAddress, AddressUtils.HexAddressSyntax.Plain);
        }

        public bool HasFeature(uint feature)
        {
            // True when any bit of feature is set: with Features 1, HasFeature(3) is true.
            return (Features & feature) != 0;
        }

        public string SecurityTypeLabel()
        {
            switch (SecurityType)
            {
            case GatewayConfig.EWifiAuthType.Open: return "Open";
            case GatewayConfig.EWifiAuthType.Wep: return "WEP";
            case GatewayConfig.EWifiAuthType.WpaPsk: return "WPA";
            // Any other value, including one outside the enum, shows as WPA2.
            default: return "WPA2";
            }
        }

        public string GetIpAddressLabel()
        {
            return IpSettings.IsDhcp ? "DHCP" : IpSettings.StaticIp;
        }

        /// <summary>
        /// The SSID (1-32 characters), the password (8-63, or none on an open network) and the
        /// interval (1-1440 min) must fit the gateway.
        /// </summary>
        public bool AreSettingsValid(out string problems)
        {
            var list = new List<string>();
            if (string.IsNullOrWhiteSpace(Ssid) || Ssid.Length > 32)
                list.Add(Xlt.M("GW_ERR_SSID", "The SSID must have 1 to 32 characters"));
            // Run Validate first, because it turns a null Pass into an empty string and this
            // length check needs that; an open network skips the check.
            if (SecurityType != GatewayConfig.EWifiAuthType.Open && (Pass.Length < 8 || Pass.Length > 63))
                list.Add(Xlt.M("GW_ERR_PASS", "The password must have 8 to 63 characters"));
            if (SendInterval < 1 || SendInterval > 1440)
                list.Add(Xlt.M("GW_ERR_INTERVAL", "The sending interval must be 1 to 1440 min"));
            if (string.IsNullOrWhiteSpace(WaspAddrFilter))
                list.Add(Xlt.M("GW_ERR_DEVICE", "No gateway selected"));
            // An empty string when every check passes.
            problems = string.Join("\n", list);
            return list.Count == 0;
        }

        /// <summary>
        /// Trims the texts and refuses bad IP addresses (see DhcpSettings.Validate).
        /// </summary>
        public void Validate()
        {
            Ssid = (Ssid ?? string.Empty).Trim();
            Pass = Pass ?? string.Empty;
            IpSettings.Validate();
        }

        public List<CfgPacket> BuildConfigPackets()
        {
            // Six packets always, plus three for a static address, so nine in all when IsDhcp is
            // false; list order sets each packet's advertised number.
            var packets = new List<CfgPacket>
            {
                Packet(Xlt.M("GW_OPT_SSID", "Wi-Fi SSID"), EGatewayConfigItems.WifiSSID_1, Ssid),
                Packet(Xlt.M("GW_OPT_PASS", "Wi-Fi password"), EGatewayConfigItems.WifiPassword_1, Pass),
                Packet(Xlt.M("GW_OPT_STYPE", "Security type"), EGatewayConfigItems.WifiAuth_1, ((int)SecurityType).ToString()),
                Packet(Xlt.M("GW_OPT_SEND_ITV", "Sending interval"), EGatewayConfigItems.DataUploadInterval, SendInterval.ToString()),
                Packet(Xlt.M("GW_OPT_IS_DISCONN", "Is disconnecting"), EGatewayConfigItems.FlagWifiDisconnect, HasFeature(FeatureDisconnect) ? "1" : "0"),
                Packet(Xlt.M("GW_ADDR_DHCP", "Dynamic (DHCP)"), EGatewayConfigItems.WifiDHCPEnable_1, IpSettings.IsDhcp ? "1" : "0"),
            };
            if (!IpSettings.IsDhcp)
            {
                packets.Add(Packet(Xlt.M("GW_OPT_IPADDR", "IP address"), EGatewayConfigItems.WifiStaticIP_1, IpSettings.StaticIp));
                packets.Add(Packet(Xlt.M("GW_OPT_NETMASK", "Subnet mask"), EGatewayConfigItems.WifiIPMask_1, IpSettings.StaticMask));
                packets.Add(Packet(Xlt.M("GW_OPT_DFTGATEWAY", "Default gateway"), EGatewayConfigItems.WifiGateway_1, IpSettings.StaticGateway));
            }
            return packets;
        }

        private static CfgPacket Packet(string name, EGatewayConfigItems item, string value)
        {
            return new CfgPacket { PacketName = name, Item = item, Value = value };
        }

        public string BuildCfgStartBroadcastString()
        {
            // Rebuilds the list only to count it; with DHCP off the string ends in ":S:9".
            return WaspAddrFilter + ":S:" + BuildConfigPackets().Count;
        }

        public string BuildCfgAdvertisementString(List<CfgPacket> packets, int index)
        {
            // An index outside the list throws ArgumentOutOfRangeException.
            CfgPacket packet = packets[index];
            // The index counts from 0 and the advertised number from 1: index 0 gives the SSID
            // packet, numbered 1, with the integer id of WifiSSID_1.
            return WaspAddrFilter + ":" + (index + 1) + ":" + (int)packet.Item + ":" + packet.Value;
        }
    }
}
