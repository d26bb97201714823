/*
 * Holds a gateway's settings as settable properties and fills its sensor whitelist from numeric
 * device addresses. SetWhitelist turns each address into plain hex text through
 * AddressUtils.LongToHex and writes it into the fixed eight-slot array in place. The two
 * eight-slot arrays line up with the eight consecutive whitelist item ids that EGatewayConfigItems
 * declares for each list.
 */
using System.Collections.Generic;
using EldeLio.Utils;

namespace EldeLio.Models.RptObjects
{
    /// <summary>
    /// A gateway's settings as the config transactions send them.
    /// </summary>
    public class GatewayConfig
    {
        /// <summary>
        /// The values come from the declaration order: Open 0, Wep 1, WpaPsk 2, Wpa2Psk 3.
        /// Inserting or reordering members changes the numbers that every stored or sent value maps
        /// to.
        /// </summary>
        public enum EWifiAuthType
        {
            Open,
            Wep,
            WpaPsk,
            Wpa2Psk
        }

        /// <summary>
        /// EGatewayOperationalMode declares only Normal_Cellular_Only (0), and a new instance
        /// starts at that value.
        /// </summary>
        public EGatewayOperationalMode OperationalMode { get; set; }
        public bool CollectAdvertisements { get; set; }
        public int AlarmLightFlashRate { get; set; }
        public int DataUploadInterval { get; set; }
        public bool ServiceDataLoggers { get; set; }
        public bool ServiceRegularSensorDownloads { get; set; }
        public int GpsUpdateInterval { get; set; }
        public int GpsStopInterval { get; set; }
        public bool CellularContinuous { get; set; }
        public short BleMinimumDataLogAge { get; set; }
        public byte BleMaxTripDuration { get; set; }
        public int BleIgnoreListExpirationAge { get; set; }
        public byte GpsMode { get; set; }
        public bool DisconnectFromWiFi { get; set; }
        public int WifiRedetectRate { get; set; }
        public int NetworkConnectionReattemptRate { get; set; }

        /// <summary>
        /// Each URL has its own port property, just as ServerURL_n and ServerURL_nPort are separate
        /// config items.
        /// </summary>
        public string ServerUrl_1 { get; set; }
        public int ServerUrl_1Port { get; set; }
        public string ServerUrl_2 { get; set; }
        public int ServerUrl_2Port { get; set; }
        public string ServerUrl_3 { get; set; }
        public int ServerUrl_3Port { get; set; }

        public EWifiAuthType WifiAuthType_1 { get; set; }
        public string WifiSsid_1 { get; set; }
        public string WifiPassword_1 { get; set; }
        public bool WifiDhcpEnabled_1 { get; set; }
        public string WifiStaticIP_1 { get; set; }
        public string WifiIPMask_1 { get; set; }
        public string WifiGateway_1 { get; set; }
        public EWifiAuthType WifiAuthType_2 { get; set; }
        public string WifiSsid_2 { get; set; }
        public string WifiPassword_2 { get; set; }
        public bool WifiDhcpEnabled_2 { get; set; }
        public string WifiStaticIP_2 { get; set; }
        public string WifiIPMask_2 { get; set; }
        public string WifiGateway_2 { get; set; }
        public string DnsAddress_1 { get; set; }
        public string DnsAddress_2 { get; set; }

        /// <summary>
        /// MAC addresses as hex text; an empty one is sent as 0.
        /// </summary>
        public string WifiMacAddress { get; set; }
        public string BleMacAddress { get; set; }

        public string AccessPointName { get; set; }
        public string ApnUserName { get; set; }
        public string ApnPassword { get; set; }

        public bool SensorWhitelistEnable { get; set; }
        /// <summary>
        /// SetWhitelist writes into this array in place and sizes its loop by its length. Replacing
        /// it with null makes that call throw, and a longer array would get more slots than the
        /// eight whitelist item ids.
        /// </summary>
        public string[] SensorWhiteListMacAddress { get; set; } = new string[8];
        public bool OutgoingUrlWhiteListEnable { get; set; }
        /// <summary>
        /// This array is also created with eight slots, one for each OutgoingURLWhitelist_n item,
        /// but SetWhitelist never fills it.
        /// </summary>
        public string[] OutgoingUrlWhitelistItem { get; set; } = new string[8];

        /// <summary>
        /// Fills the whitelist slots with the devices in order; slots past the list are emptied
        /// and devices past the eighth are left out.
        /// </summary>
        public void SetWhitelist(List<long> devices)
        {
            // The loop runs over the slots, not the devices. With 3 devices, slots 0 to 2 get
            // addresses and slots 3 to 7 become null. With 10 devices, only the first 8 are
            // written.
            for (int i = 0; i < SensorWhiteListMacAddress.Length; i++)
            {
                // A null device list takes the null branch for every slot, so all eight slots are
                // cleared. Without this check, devices.Count would throw.
                SensorWhiteListMacAddress[i] = devices != null && i < devices.Count
                    ? AddressUtils.LongToHex(devices[i], AddressUtils.HexAddressSyntax.Plain)
                    : null;
            }
        }
    }
}
