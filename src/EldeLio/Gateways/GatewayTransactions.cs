using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EldeLio.Models.RptObjects;
using EldeLio.Utils;

namespace EldeLio.Gateways
{
    public static class GatewayTransactions
    {

        /// <summary>Builds a transaction to send to the gateway. Where possible the
        /// sent config is limited to what is relevant to the config mode of operation.
        /// </summary>
        /// <param name="config"></param>
        /// <param name="type">Specifies the mode of operation to configure</param>
        /// <param name="configId">Id to allow association with data log responses to
        /// app logging. A config id of 0 means no association.</param>
        /// <returns></returns>
        public static byte[] BuildConfigTransaction(GatewayConfig config, EGatewayConfigType type, int configId)
        {
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);
            // Each transaction is a run of token/length/value packets written back to back. Which
            // packets appear depends on the config type, and the config id, if any, is always
            // last.
            var addConfigId = true;
            // A type not listed here writes nothing, and the result holds only the config id, or
            // is empty if the id is 0.
            switch (type)
            {
                case EGatewayConfigType.CompleteConfig:
                    OutputServerUrls(bw, config);
                    OutputCustomerWiFi(bw, config);
                    OutputMacAddresses(bw, config);
                    OutputFunctionality(bw, config);
                    OutputTransport(bw, config);
                    OutputSensorsWhitelist(bw, config);
                    OutputApn(bw, config);
                    OutputOutgoingUrls(bw, config);
                    OutputDnsAddresses(bw, config);
                    break;

                case EGatewayConfigType.SensorsWhitelist:
                    OutputSensorsWhitelist(bw, config);
                    break;

                case EGatewayConfigType.GatewayId:
                    OutputBleAddress(bw, config);
                    break;

                // The reboot transaction is a single packet, and no config id is ever appended to
                // it.
                case EGatewayConfigType.Reboot:
                    OutputReboot(bw);
                    addConfigId = false;
                    break;
            }
            // A config id of 0 means no association, so nothing is appended. Negative ids are also
            // left out here.
            if (addConfigId && (configId > 0))
            {
                OutputConfigId(bw, configId);
            }
            var transaction = ms.ToArray();
            return transaction;
        }

        public static byte[] BuildOtaTransaction(string fileName)
        {
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);
            // The file name is sent as a command packet rather than a config item, so it carries
            // no item id.
            AddCommand(bw, EGatewayResponseTokens.Ota, fileName, 255);
            var transaction = ms.ToArray();
            return transaction;
        }

        public static byte[] BuildMegaConfigTransaction(MegaConfigureGatewayConfig config, int configId)
        {
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);

            // The operational mode and the collection and upload settings are sent for both
            // gateway kinds in one transaction. Later packets follow the same item ids as the
            // complete config.
            AddConfigItem(bw, EGatewayConfigItems.OperationalMode, (byte)config.OperationalMode);
            AddConfigItem(bw, EGatewayConfigItems.CollectAdvertisements, config.CollectAdvertisements);
            AddConfigItem(bw, EGatewayConfigItems.AlarmToggleRate, (ushort)config.AlarmLightFlashRate);
            AddConfigItem(bw, EGatewayConfigItems.DataUploadInterval, (uint)config.DataUploadInterval);
            AddConfigItem(bw, EGatewayConfigItems.FlagDataLoggerService, config.ServiceDataLoggers);
            AddConfigItem(bw, EGatewayConfigItems.ServiceRegularSensorDownloads, config.ServiceRegularSensorDownloads);
            AddConfigItem(bw, EGatewayConfigItems.GPSUpdateInterval, (uint)config.GpsUpdateInterval);
            AddConfigItem(bw, EGatewayConfigItems.GPSStopInterval, (uint)config.GpsStopInterval);
            AddConfigItem(bw, EGatewayConfigItems.CellularContinuous, config.CellularContinuous);
            AddConfigItem(bw, EGatewayConfigItems.MinimumDataLogAge, (ushort)config.BleMinimumDataLogAge);
            AddConfigItem(bw, EGatewayConfigItems.MaximumTripDuration, config.BleMaxTripDuration);

            // always output the config id
            OutputConfigId(bw, configId);

            var transaction = ms.ToArray();
            return transaction;
        }

        public static byte[] BuildLookbackTransaction(bool enableLookback)
        {
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);
            AddConfigItem(bw, EGatewayConfigItems.EnableLookback, enableLookback);
            var transaction = ms.ToArray();
            return transaction;
        }

        public static byte[] BuildWiFiOnlyTransaction(GatewayConfig config, int configId)
        {
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);

            AddConfigItem(bw, EGatewayConfigItems.OperationalMode, (byte)config.OperationalMode);

            // Only the first Wi-Fi slot and the DNS servers are sent, together with the
            // operational mode. The second Wi-Fi slot on the gateway is left as it is.
            AddConfigItem(bw, EGatewayConfigItems.WifiAuth_1, (byte)config.WifiAuthType_1);
            AddConfigItem(bw, EGatewayConfigItems.WifiSSID_1, config.WifiSsid_1, 32);
            AddConfigItem(bw, EGatewayConfigItems.WifiPassword_1, config.WifiPassword_1, 63);
            AddConfigItem(bw, EGatewayConfigItems.WifiDHCPEnable_1, config.WifiDhcpEnabled_1);
            AddConfigItem(bw, EGatewayConfigItems.WifiStaticIP_1, config.WifiStaticIP_1, 15);
            AddConfigItem(bw, EGatewayConfigItems.WifiIPMask_1, config.WifiIPMask_1, 15);
            AddConfigItem(bw, EGatewayConfigItems.WifiGateway_1, config.WifiGateway_1, 15);

            AddConfigItem(bw, EGatewayConfigItems.DNSAddress_1, config.DnsAddress_1, 15);
            AddConfigItem(bw, EGatewayConfigItems.DNSAddress_2, config.DnsAddress_2, 15);

            // always output the config id
            OutputConfigId(bw, configId);

            var transaction = ms.ToArray();
            return transaction;
        }

        public static byte[] BuildWhitelistTransaction(List<long> devices, int configId)
        {
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);

            // A fresh config is used, so the whitelist is sent as enabled, holding only the given
            // devices.
            var config = new GatewayConfig { SensorWhitelistEnable = true };
            config.SetWhitelist(devices);

            OutputSensorsWhitelist(bw, config);

            // always output the config id
            OutputConfigId(bw, configId);

            var transaction = ms.ToArray();
            return transaction;
        }

        public static byte[] BuildWhitelistClearTransaction(int configId)
        {
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);

            // Only the enable flag is cleared. The slot addresses are not written.
            OutputSensorsWhitelistClear(bw);

            // always output the config id
            OutputConfigId(bw, configId);

            var transaction = ms.ToArray();
            return transaction;
        }

        public static byte[] BuildSensorsCfgTransaction(byte sensorTypeFilter, List<long> sensors, List<byte[]> cfgPackets)
        {
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);

            // ensure that lists are valid
            if (sensors == null)
                sensors = new List<long>();
            if (cfgPackets == null)
                cfgPackets = new List<byte[]>();

            // sensor limit
            while (sensors.Count > 20)
                sensors.RemoveAt(20);

            // packet limit
            while (cfgPackets.Count > 5)
                cfgPackets.RemoveAt(5);

            // Declared length of the SensorsCfg payload after the token and length bytes: type
            // filter and sensor count (2), 6 bytes per sensor, packet count (1), then 20 bytes per
            // packet. At the limits of 20 sensors and 5 packets this is 2 + 120 + 1 + 100 = 223,
            // so it always fits in the single length byte. Raising either limit must keep this at
            // or below 255.
            var cfgLen = 2 + (sensors.Count * 6) + 1 + (cfgPackets.Count * 20);
            bw.Write((byte)EGatewayResponseTokens.SensorsCfg);
            bw.Write((byte)cfgLen);

            bw.Write(sensorTypeFilter);
            bw.Write((byte)sensors.Count);
            foreach (var sensor in sensors)
            {
                var bytes = new byte[6];
                // Sensor addresses use the same 6-byte payload layout as the MAC config items.
                BinUtils.SensorAddressToPayloadBytes(sensor, bytes, 0);
                bw.Write(bytes);
            }

            bw.Write((byte)cfgPackets.Count);
            // Every packet takes exactly 20 bytes on the wire, so the receiver can step through
            // them by count alone. A null packet is sent as 20 zero bytes and still counts towards
            // the packet count.
            foreach (var bytes in cfgPackets)
            {
                var bytesOut = new byte[20];
                Array.Clear(bytesOut, 0, 20);
                if (bytes != null)
                {
                    // pad out or truncate packet bytes as required  
                    Array.Copy(bytes, bytesOut, bytes.Length < 20 ? bytes.Length : 20);
                }
                bw.Write(bytesOut); 
            }

            var transaction = ms.ToArray();
            return transaction;
        }

        /// <summary>Write Server URLs for all three slots.</summary>
        /// <param name="bw"></param>
        /// <param name="config"></param>
        private static void OutputServerUrls(BinaryWriter bw, GatewayConfig config)
        {
            // Each URL is cut to 63 characters. Ports are cast to 16 bits, so values above 65535
            // wrap.
            AddConfigItem(bw, EGatewayConfigItems.ServerURL_1, config.ServerUrl_1, 63);
            AddConfigItem(bw, EGatewayConfigItems.ServerURL_1Port, (ushort)config.ServerUrl_1Port);

            AddConfigItem(bw, EGatewayConfigItems.ServerURL_2, config.ServerUrl_2, 63);
            AddConfigItem(bw, EGatewayConfigItems.ServerURL_2Port, (ushort)config.ServerUrl_2Port);

            AddConfigItem(bw, EGatewayConfigItems.ServerURL_3, config.ServerUrl_3, 63);
            AddConfigItem(bw, EGatewayConfigItems.ServerURL_3Port, (ushort)config.ServerUrl_3Port);
        }

        /// <summary>Write WiFi settings for both slots.</summary>
        /// <param name="bw"></param>
        /// <param name="config"></param>
        private static void OutputCustomerWiFi(BinaryWriter bw, GatewayConfig config)
        {
            AddConfigItem(bw, EGatewayConfigItems.WifiAuth_1, (byte)config.WifiAuthType_1);
            AddConfigItem(bw, EGatewayConfigItems.WifiSSID_1, config.WifiSsid_1, 32);
            AddConfigItem(bw, EGatewayConfigItems.WifiPassword_1, config.WifiPassword_1, 63);
            AddConfigItem(bw, EGatewayConfigItems.WifiDHCPEnable_1, config.WifiDhcpEnabled_1);
            AddConfigItem(bw, EGatewayConfigItems.WifiStaticIP_1, config.WifiStaticIP_1, 15);
            AddConfigItem(bw, EGatewayConfigItems.WifiIPMask_1, config.WifiIPMask_1, 15);
            AddConfigItem(bw, EGatewayConfigItems.WifiGateway_1, config.WifiGateway_1, 15);

            AddConfigItem(bw, EGatewayConfigItems.WifiAuth_2, (byte)config.WifiAuthType_2);
            AddConfigItem(bw, EGatewayConfigItems.WifiSSID_2, config.WifiSsid_2, 32);
            AddConfigItem(bw, EGatewayConfigItems.WifiPassword_2, config.WifiPassword_2, 63);
            AddConfigItem(bw, EGatewayConfigItems.WifiDHCPEnable_2, config.WifiDhcpEnabled_2);
            AddConfigItem(bw, EGatewayConfigItems.WifiStaticIP_2, config.WifiStaticIP_2, 15);
            AddConfigItem(bw, EGatewayConfigItems.WifiIPMask_2, config.WifiIPMask_2, 15);
            AddConfigItem(bw, EGatewayConfigItems.WifiGateway_2, config.WifiGateway_2, 15);
        }

        /// <summary>Write Mac addresses for WiFi and BLE. Note that not all firmwares can
        /// program the BLE MAC address, so it should not be sent if not required. A BLE
        /// MAC address of 0 means do not attempt to program. 
        /// </summary>
        /// <param name="bw"></param>
        /// <param name="config"></param>
        private static void OutputMacAddresses(BinaryWriter bw, GatewayConfig config)
        {
            // A BLE MAC that converts to 0 tells the gateway not to reprogram the BLE address.
            AddConfigItemMac(bw, EGatewayConfigItems.WifiMAC, AddressUtils.HexToLong(config.WifiMacAddress));
            AddConfigItemMac(bw, EGatewayConfigItems.BLEMAC, AddressUtils.HexToLong(config.BleMacAddress));
        }

        /// <summary>Write BLE address. Used to special case re-programming of BLE address
        /// especially for managed service on older firmware gateways.
        /// </summary>
        /// <param name="bw"></param>
        /// <param name="config"></param>
        private static void OutputBleAddress(BinaryWriter bw, GatewayConfig config)
        {
            // Sends only the BLE address, without the Wi-Fi MAC or any other settings.
            AddConfigItemMac(bw, EGatewayConfigItems.BLEMAC, AddressUtils.HexToLong(config.BleMacAddress));
        }

        /// <summary>Write the functionality config on behalf of Wi-Fi gateway</summary>
        /// <param name="bw"></param>
        /// <param name="config"></param>
        private static void OutputFunctionality(BinaryWriter bw, GatewayConfig config)
        {
            AddConfigItem(bw, EGatewayConfigItems.FlagWifiDisconnect, config.DisconnectFromWiFi);
            AddConfigItem(bw, EGatewayConfigItems.CellularContinuous, config.CellularContinuous);
            AddConfigItem(bw, EGatewayConfigItems.AlarmToggleRate, (ushort)config.AlarmLightFlashRate);
            AddConfigItem(bw, EGatewayConfigItems.DataUploadInterval, (uint)config.DataUploadInterval);
            AddConfigItem(bw, EGatewayConfigItems.WifiRedetectRate, (ushort)config.WifiRedetectRate);
            AddConfigItem(bw, EGatewayConfigItems.NetworkReconnectRate, (ushort)config.NetworkConnectionReattemptRate);
            AddConfigItem(bw, EGatewayConfigItems.OperationalMode, (byte)config.OperationalMode);
            AddConfigItem(bw, EGatewayConfigItems.ServiceRegularSensorDownloads, config.ServiceRegularSensorDownloads);
            AddConfigItem(bw, EGatewayConfigItems.CollectAdvertisements, config.CollectAdvertisements);
        }

        /// <summary>Write the transport config on behalf of a BLE Gateway</summary>
        /// <param name="bw"></param>
        /// <param name="config"></param>
        private static void OutputTransport(BinaryWriter bw, GatewayConfig config)
        {
            AddConfigItem(bw, EGatewayConfigItems.FlagDataLoggerService, config.ServiceDataLoggers);
            AddConfigItem(bw, EGatewayConfigItems.MinimumDataLogAge, (ushort)config.BleMinimumDataLogAge);
            AddConfigItem(bw, EGatewayConfigItems.MaximumTripDuration, config.BleMaxTripDuration);
            AddConfigItem(bw, EGatewayConfigItems.IgnoreListExpnAge, (ushort)config.BleIgnoreListExpirationAge);
            AddConfigItem(bw, EGatewayConfigItems.GPSMode, (byte)config.GpsMode);
            AddConfigItem(bw, EGatewayConfigItems.GPSUpdateInterval, (uint)config.GpsUpdateInterval);
            AddConfigItem(bw, EGatewayConfigItems.GPSStopInterval, (uint)config.GpsStopInterval);
        }

        /// <summary>Output the sensor whitelist</summary>
        /// <param name="bw"></param>
        /// <param name="config"></param>
        private static void OutputSensorsWhitelist(BinaryWriter bw, GatewayConfig config)
        {
            AddConfigItem(bw, EGatewayConfigItems.SensorWhitelistEnable, config.SensorWhitelistEnable);
            // All 8 slots are always written, so slots left empty in the config still overwrite
            // what the gateway holds. The item id is worked out by offset from SensorWhitelist_1,
            // which relies on the 8 slot ids having consecutive values.
            for (var i = 0; i < 8; ++i)
            {
                AddConfigItemMac(bw, (EGatewayConfigItems)((int)EGatewayConfigItems.SensorWhitelist_1 + i), AddressUtils.HexToLong(config.SensorWhiteListMacAddress[i]));
            }
        }

        /// <summary>Clear the sensor whitelist</summary>
        /// <param name="bw"></param>
        private static void OutputSensorsWhitelistClear(BinaryWriter bw)
        {
            AddConfigItem(bw, EGatewayConfigItems.SensorWhitelistEnable, false);
        }

        /// <summary>Write mobile comms APN details</summary>
        /// <param name="bw"></param>
        /// <param name="config"></param>
        private static void OutputApn(BinaryWriter bw, GatewayConfig config)
        {
            AddConfigItem(bw, EGatewayConfigItems.AccessPointName, config.AccessPointName, 63);
            AddConfigItem(bw, EGatewayConfigItems.APNUserName, config.ApnUserName, 31);
            AddConfigItem(bw, EGatewayConfigItems.APNPassword, config.ApnPassword, 31);
        }

        /// <summary>Output the outgoing URL whitelist</summary>
        /// <param name="bw"></param>
        /// <param name="config"></param>
        private static void OutputOutgoingUrls(BinaryWriter bw, GatewayConfig config)
        {
            AddConfigItem(bw, EGatewayConfigItems.OutgoingURLWhitelistEnable, config.OutgoingUrlWhiteListEnable);
            // All 8 URL slots are always written. The item id is worked out by offset from
            // OutgoingURLWhitelist_1, which relies on the slot ids having consecutive values.
            for (var i = 0; i < 8; ++i)
            {
                AddConfigItem(bw, (EGatewayConfigItems)((int)EGatewayConfigItems.OutgoingURLWhitelist_1 + i), config.OutgoingUrlWhitelistItem[i], 63);
            }
        }

        /// <summary>Write DNS addresses</summary>
        /// <param name="bw"></param>
        /// <param name="config"></param>
        private static void OutputDnsAddresses(BinaryWriter bw, GatewayConfig config)
        {
            AddConfigItem(bw, EGatewayConfigItems.DNSAddress_1, config.DnsAddress_1, 15);
            AddConfigItem(bw, EGatewayConfigItems.DNSAddress_2, config.DnsAddress_2, 15);
        }

        /// <summary>Output the config Id to associate with the transaction</summary>
        /// <param name="bw"></param>
        /// <param name="configId"></param>
        private static void OutputConfigId(BinaryWriter bw, int configId)
        {
            // Sent as a 32-bit unsigned value. Negative ids wrap to large unsigned values.
            AddConfigItem(bw, EGatewayConfigItems.ConfigurationID, (uint)configId);
        }

        /// <summary>Output a sequence that will reboot the gateway</summary>
        /// <param name="bw"></param>
        private static void OutputReboot(BinaryWriter bw)
        {
            // just one packet
            bw.Write((byte)EGatewayResponseTokens.Reboot);
            // A zero length means the reboot packet carries no payload.
            bw.Write((byte)0);
        }

        /// <summary>Add a string based command to the transaction stream</summary>
        /// <param name="bw"></param>
        /// <param name="commandId"></param>
        /// <param name="value"></param>
        /// <param name="maxLength"></param>
        private static void AddCommand(BinaryWriter bw, EGatewayResponseTokens commandId, string value, int maxLength)
        {
            // A null value is sent as an empty string, which gives a length of 1 and a lone
            // terminator.
            if (value == null)
                value = string.Empty;

            if (maxLength > 253)
                maxLength = 253;
            if (value.Length > maxLength)
                value = StrUtils.Left(value, maxLength);
            var bytes = Encoding.ASCII.GetBytes(value);
            bw.Write((byte)commandId); // config item
            // Commands carry no item id, so the length is the string bytes plus the terminator
            // only. With the 253 cap the largest length is 254.
            bw.Write((byte)(bytes.Length + 1)); // the length of the item
            if (bytes.Length > 0)
                bw.Write(bytes);// the item bytes
            bw.Write((byte)0); // null terminator for c code
        }

        /// <summary>Add a config item that takes a string value to the transaction stream</summary>
        /// <param name="bw"></param>
        /// <param name="itemId"></param>
        /// <param name="value"></param>
        /// <param name="maxLength"></param>
        private static void AddConfigItem(BinaryWriter bw, EGatewayConfigItems itemId, string value, int maxLength)
        {
            // A null value is sent as an empty string, which gives a length of 2: the item id and
            // a lone terminator.
            if (value == null)
                value = string.Empty;

            // Caps the string so that the length byte cannot overflow, whatever limit the caller
            // passes.
            if (maxLength > 253)
                maxLength = 253;
            if (value.Length > maxLength)
                value = StrUtils.Left(value, maxLength);
            // ASCII encoding gives one byte per character, with non-ASCII characters replaced by
            // '?', so the character limit checked above is also the byte limit.
            var bytes = Encoding.ASCII.GetBytes(value);
            bw.Write((byte)EGatewayResponseTokens.Config); // config item
            // The length byte counts the item id, the string bytes and the null terminator. For
            // "abc" it is 5, and the whole item takes 7 bytes including the token and length. With
            // maxLength capped at 253 the largest length is 255, which still fits in one byte.
            bw.Write((byte)(bytes.Length + 1 + 1)); // the length of the item
            bw.Write((byte)itemId); // the item type
            if (bytes.Length > 0)
                bw.Write(bytes);// the item bytes
            bw.Write((byte)0); // null terminator for c code
        }

        /// <summary>Add a config item that takes a bool value to the transaction stream</summary>
        /// <param name="bw"></param>
        /// <param name="itemId"></param>
        /// <param name="value"></param>
        private static void AddConfigItem(BinaryWriter bw, EGatewayConfigItems itemId, bool value)
        {
            bw.Write((byte)EGatewayResponseTokens.Config); // config item
            // Length 2 is the item id plus one byte, 1 for true and 0 for false.
            bw.Write((byte)2);
            bw.Write((byte)itemId); // the item type
            bw.Write((byte)(value ? 1 : 0));
        }

        /// <summary>Add a config item that takes a 32 bit unsigned int value to the transaction stream</summary>
        /// <param name="bw"></param>
        /// <param name="itemId"></param>
        /// <param name="value"></param>
        private static void AddConfigItem(BinaryWriter bw, EGatewayConfigItems itemId, uint value)
        {
            bw.Write((byte)EGatewayResponseTokens.Config); // config item
            // Length 5 is the item id plus the four bytes of the value. BinaryWriter writes the
            // value little-endian.
            bw.Write((byte)5);
            bw.Write((byte)itemId); // the item type
            bw.Write(value);
        }

        /// <summary>Add a config item that takes a 16 bit unsigned int value to the transaction stream</summary>
        /// <param name="bw"></param>
        /// <param name="itemId"></param>
        /// <param name="value"></param>
        private static void AddConfigItem(BinaryWriter bw, EGatewayConfigItems itemId, ushort value)
        {
            bw.Write((byte)EGatewayResponseTokens.Config); // config item
            // Length 3 is the item id plus the two-byte little-endian value.
            bw.Write((byte)3);
            bw.Write((byte)itemId); // the item type
            bw.Write(value);
        }

        /// <summary>Add a config item that takes an 8 bit unsigned int value to the transaction stream</summary>
        /// <param name="bw"></param>
        /// <param name="itemId"></param>
        /// <param name="value"></param>
        private static void AddConfigItem(BinaryWriter bw, EGatewayConfigItems itemId, byte value)
        {
            bw.Write((byte)EGatewayResponseTokens.Config); // config item
            // Length 2 is the item id plus the single value byte.
            bw.Write((byte)2);
            bw.Write((byte)itemId); // the item type
            bw.Write(value);
        }

        /// <summary>Write a mac based config item</summary>
        /// <param name="bw"></param>
        /// <param name="itemId"></param>
        /// <param name="address"></param>
        private static void AddConfigItemMac(BinaryWriter bw, EGatewayConfigItems itemId, long address)
        {
            var bytes = new byte[6];
            BinUtils.SensorAddressToPayloadBytes(address, bytes, 0);
            bw.Write((byte)EGatewayResponseTokens.Config); // config item
            // Length 7 is the item id plus the 6 address bytes. The upper two bytes of the long
            // have no place in the item.
            bw.Write((byte)7);
            bw.Write((byte)itemId); // the item type
            bw.Write(bytes);
        }

        /// <summary>Decode and format a cfg item from the wire into a string</summary>
        /// <param name="cfgItem"></param>
        /// <param name="bytes"></param>
        /// <param name="pos"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static string FormatCfgItemValue(EGatewayConfigItems cfgItem, byte[] bytes, int pos, int len)
        {
            // Turns one received config value into text for logging. The byte layout for each item
            // matches what the AddConfigItem overloads write.
            string valueStr;
            switch (cfgItem)
            {
                case EGatewayConfigItems.ServerURL_1:
                case EGatewayConfigItems.ServerURL_2:
                case EGatewayConfigItems.ServerURL_3:
                case EGatewayConfigItems.WifiSSID_1:
                case EGatewayConfigItems.WifiPassword_1:
                case EGatewayConfigItems.WifiStaticIP_1:
                case EGatewayConfigItems.WifiIPMask_1:
                case EGatewayConfigItems.WifiGateway_1:
                case EGatewayConfigItems.WifiSSID_2:
                case EGatewayConfigItems.WifiPassword_2:
                case EGatewayConfigItems.WifiStaticIP_2:
                case EGatewayConfigItems.WifiIPMask_2:
                case EGatewayConfigItems.WifiGateway_2:
                case EGatewayConfigItems.AccessPointName:
                case EGatewayConfigItems.APNUserName:
                case EGatewayConfigItems.APNPassword:
                case EGatewayConfigItems.OutgoingURLWhitelist_1:
                case EGatewayConfigItems.OutgoingURLWhitelist_2:
                case EGatewayConfigItems.OutgoingURLWhitelist_3:
                case EGatewayConfigItems.OutgoingURLWhitelist_4:
                case EGatewayConfigItems.OutgoingURLWhitelist_5:
                case EGatewayConfigItems.OutgoingURLWhitelist_6:
                case EGatewayConfigItems.OutgoingURLWhitelist_7:
                case EGatewayConfigItems.OutgoingURLWhitelist_8:
                case EGatewayConfigItems.DNSAddress_1:
                case EGatewayConfigItems.DNSAddress_2:
                    // Here len is the length of the value alone, starting at pos. The result is
                    // quoted so that empty and padded strings stay visible.
                    var buff = new byte[len];
                    Array.Copy(bytes, pos, buff, 0, len);
                    valueStr = "'" + StrUtils.BytesToString(buff) + "'";
                    break;

                case EGatewayConfigItems.DataUploadInterval:
                case EGatewayConfigItems.GPSUpdateInterval:
                case EGatewayConfigItems.ConfigurationID:
                case EGatewayConfigItems.GPSStopInterval:
                    // Read as a 32-bit little-endian value starting at pos.
                    var val32 = (int)BinUtils.PayloadBytesToUInt32(bytes, pos);
                    valueStr = $"{val32}";
                    break;

                case EGatewayConfigItems.ServerURL_1Port:
                case EGatewayConfigItems.ServerURL_2Port:
                case EGatewayConfigItems.ServerURL_3Port:
                case EGatewayConfigItems.AlarmToggleRate:
                case EGatewayConfigItems.WifiRedetectRate:
                case EGatewayConfigItems.NetworkReconnectRate:
                case EGatewayConfigItems.MinimumDataLogAge:
                case EGatewayConfigItems.IgnoreListExpnAge:
                    // Read as an unsigned 16-bit value starting at pos.
                    var val16 = BinUtils.PayloadBytesToUInt16(bytes, pos);
                    valueStr = $"{val16}";
                    break;

                case EGatewayConfigItems.WifiAuth_1:
                case EGatewayConfigItems.WifiAuth_2:
                case EGatewayConfigItems.MaximumTripDuration:
                case EGatewayConfigItems.GPSMode:
                case EGatewayConfigItems.OperationalMode:
                    valueStr = $"{bytes[pos]}";
                    break;

                case EGatewayConfigItems.WifiDHCPEnable_1:
                case EGatewayConfigItems.WifiDHCPEnable_2:
                case EGatewayConfigItems.FlagWifiDisconnect:
                case EGatewayConfigItems.FlagDataLoggerService:
                case EGatewayConfigItems.SensorWhitelistEnable:
                case EGatewayConfigItems.OutgoingURLWhitelistEnable:
                case EGatewayConfigItems.ServiceRegularSensorDownloads:
                case EGatewayConfigItems.CollectAdvertisements:
                case EGatewayConfigItems.CellularContinuous:
                case EGatewayConfigItems.EnableLookback:
                    // Any non-zero byte reads as true, which matches how the bool items are
                    // written.
                    valueStr = bytes[pos] == 0 ? "false" : "true";
                    break;

                case EGatewayConfigItems.WifiMAC:
                case EGatewayConfigItems.BLEMAC:
                case EGatewayConfigItems.SensorWhitelist_1:
                case EGatewayConfigItems.SensorWhitelist_2:
                case EGatewayConfigItems.SensorWhitelist_3:
                case EGatewayConfigItems.SensorWhitelist_4:
                case EGatewayConfigItems.SensorWhitelist_5:
                case EGatewayConfigItems.SensorWhitelist_6:
                case EGatewayConfigItems.SensorWhitelist_7:
                case EGatewayConfigItems.SensorWhitelist_8:
                    // The 6 address bytes are shown both as hex and as the numeric id.
                    var val64 = BinUtils.PayloadBytesToTagId(bytes, pos);
                    valueStr = $"'{AddressUtils.LongToHex(val64, AddressUtils.HexAddressSyntax.Smart)}' ({val64})";
                    break;

                default:
                    // Unknown items return the enum name rather than failing, so new items can
                    // still be logged.
                    valueStr = "UNK item " + cfgItem;
                    break;
            }

            return valueStr;
        }
    }
}
