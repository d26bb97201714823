/*
 * Checks the byte transactions built by GatewayTransactions, the upload helpers and the packed
 * stats block. Decode walks a transaction as token, length and payload packets. It turns each
 * config payload back into text through FormatCfgItemValue, so tests assert on readable tuples
 * instead of raw bytes. SampleConfig supplies one filled-in configuration for several builders.
 * The upload tests post through the shared server fixture and read back the files it stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EldeLio.Gateways;
using EldeLio.Http;
using EldeLio.Models.RptObjects;
using EldeLio.Utils;
using Xunit;

namespace Tests.EldeLio
{
    [Collection("StandIn")]
    public class GatewayTests
    {
        private readonly Servers.StandInServer m_server;

        public GatewayTests(StandInFixture fixture)
        {
            m_server = fixture.Server;
        }

        /// <summary>
        /// Reads a transaction back as (token, item, value text) per packet.
        /// </summary>
        private static List<(EGatewayResponseTokens token, EGatewayConfigItems item, string value)> Decode(byte[] t)
        {
            var packets = new List<(EGatewayResponseTokens, EGatewayConfigItems, string)>();
            // Each packet is a token byte, a length byte and len payload bytes, so the cursor
            // moves 2 + len; a packet with length 9 spans eleven bytes.
            for (int ip = 0; ip < t.Length;)
            {
                var token = (EGatewayResponseTokens)t[ip];
                int len = t[ip + 1];
                if (token == EGatewayResponseTokens.Config)
                {
                    // In a config packet the item byte sits at ip + 2 and the value starts at ip +
                    // 3. Text items are read with one byte fewer than numeric ones: len 9 gives 7
                    // text bytes but 8 numeric bytes.
                    var item = (EGatewayConfigItems)t[ip + 2];
                    int valueLen = IsText(item) ? len - 2 : len - 1;
                    packets.Add((token, item, GatewayTransactions.FormatCfgItemValue(item, t, ip + 3, valueLen)));
                }
                else
                {
                    // Other tokens carry ASCII text. Trailing NULs are trimmed and the item is
                    // left as 0.
                    packets.Add((token, 0, Encoding.ASCII.GetString(t, ip + 2, len).TrimEnd('\0')));
                }
                ip += 2 + len;
            }
            return packets;
        }

        /// <summary>
        /// Treats an item as text by its enum name: URL items except ports, SSID, password, IP,
        /// gateway, DNS, and any name starting with A. &amp;&amp; binds tighter than ||, so the
        /// port exclusion applies only to the URL test.
        /// </summary>
        private static bool IsText(EGatewayConfigItems item)
        {
            string name = item.ToString();
            return name.Contains("URL_") && !name.EndsWith("Port") || name.Contains("SSID") || name.Contains("Password")
                || name.Contains("IP") || name.Contains("Gateway_") || name.Contains("DNS") || name.StartsWith("A");
        }

        private static GatewayConfig SampleConfig()
        {
            var cfg = new GatewayConfig
            {
                ServerUrl_1 = "upload.kitchen.test", ServerUrl_1Port = 8080, WifiSsid_1 = "Kitchen", WifiPassword_1 = "secret",
                WifiDhcpEnabled_1 = true, WifiAuthType_1 = GatewayConfig.EWifiAuthType.Wpa2Psk, BleMacAddress = "A1:B2:C3:D4:E5:F6",
                DataUploadInterval = 300, SensorWhitelistEnable = true, DnsAddress_1 = "10.0.0.1",
            };
            // Only one whitelist entry is filled, so the other whitelist slots come out as zero
            // addresses.
            cfg.SetWhitelist(new List<long> { 0x0A0B0C0D0E0F });
            return cfg;
        }

        [Fact]
        public void CompleteConfigCarriesEverySectionAndTheConfigIdLast()
        {
            // Configuration id 17 is passed so the test can check it comes out as the final
            // packet.
            var packets = Decode(GatewayTransactions.BuildConfigTransaction(SampleConfig(), EGatewayConfigType.CompleteConfig, 17));
            Assert.Contains((EGatewayResponseTokens.Config, EGatewayConfigItems.ServerURL_1, "'upload.kitchen.test'"), packets);
            Assert.Contains((EGatewayResponseTokens.Config, EGatewayConfigItems.ServerURL_1Port, "8080"), packets);
            // The WPA2-PSK auth type is expected to format as 3.
            Assert.Contains((EGatewayResponseTokens.Config, EGatewayConfigItems.WifiAuth_1, "3"), packets);
            Assert.Contains((EGatewayResponseTokens.Config, EGatewayConfigItems.WifiDHCPEnable_1, "true"), packets);
            // MAC-style values format as the quoted text followed by the same address as a number
            // in parentheses.
            Assert.Contains((EGatewayResponseTokens.Config, EGatewayConfigItems.BLEMAC, $"'A1:B2:C3:D4:E5:F6' ({0xA1B2C3D4E5F6})"), packets);
            Assert.Contains((EGatewayResponseTokens.Config, EGatewayConfigItems.SensorWhitelist_1, $"'0A:0B:0C:0D:0E:0F' ({0x0A0B0C0D0E0F})"), packets);
            // Unused slots are still sent as zero addresses, so the complete config carries
            // whitelist slots up to SensorWhitelist_8 whether or not they are filled.
            Assert.Contains((EGatewayResponseTokens.Config, EGatewayConfigItems.SensorWhitelist_8, "'00:00:00:00:00:00' (0)"), packets);
            Assert.Contains((EGatewayResponseTokens.Config, EGatewayConfigItems.DNSAddress_1, "'10.0.0.1'"), packets);
            Assert.Equal((EGatewayResponseTokens.Config, EGatewayConfigItems.ConfigurationID, "17"), packets.Last());
            // With configuration id 0, the ConfigurationID item is left out entirely.
            Assert.DoesNotContain(Decode(GatewayTransactions.BuildConfigTransaction(SampleConfig(), EGatewayConfigType.CompleteConfig, 0)),
                p => p.item == EGatewayConfigItems.ConfigurationID);
        }

        [Fact]
        public void PartialConfigsRebootAndOtaHoldOnlyTheirPackets()
        {
            var whitelist = Decode(GatewayTransactions.BuildConfigTransaction(SampleConfig(), EGatewayConfigType.SensorsWhitelist, 5));
            // The whitelist section yields ten packets, and the enable flag comes first.
            Assert.Equal(10, whitelist.Count);
            Assert.Equal(EGatewayConfigItems.SensorWhitelistEnable, whitelist[0].item);
            var ble = Decode(GatewayTransactions.BuildConfigTransaction(SampleConfig(), EGatewayConfigType.GatewayId, 5));
            Assert.Equal(new[] { EGatewayConfigItems.BLEMAC, EGatewayConfigItems.ConfigurationID }, ble.Select(p => p.item));
            // Reboot is only the token with a zero length byte and no payload.
            Assert.Equal(new byte[] { (byte)EGatewayResponseTokens.Reboot, 0 }, GatewayTransactions.BuildConfigTransaction(SampleConfig(), EGatewayConfigType.Reboot, 5));
            var ota = Decode(GatewayTransactions.BuildOtaTransaction("fw-2.1.bin"));
            Assert.Equal((EGatewayResponseTokens.Ota, (EGatewayConfigItems)0, "fw-2.1.bin"), ota.Single());
            Assert.Equal((EGatewayResponseTokens.Config, EGatewayConfigItems.EnableLookback, "true"), Decode(GatewayTransactions.BuildLookbackTransaction(true)).Single());
        }

        [Fact]
        public void WiFiWhitelistAndSensorConfigTransactions()
        {
            var wifi = Decode(GatewayTransactions.BuildWiFiOnlyTransaction(SampleConfig(), 9));
            Assert.Contains((EGatewayResponseTokens.Config, EGatewayConfigItems.WifiSSID_1, "'Kitchen'"), wifi);
            // The Wi-Fi-only transaction carries the first Wi-Fi slot but no second one.
            Assert.DoesNotContain(wifi, p => p.item == EGatewayConfigItems.WifiSSID_2);
            var devices = Decode(GatewayTransactions.BuildWhitelistTransaction(new List<long> { 1, 2 }, 9));
            Assert.Contains((EGatewayResponseTokens.Config, EGatewayConfigItems.SensorWhitelistEnable, "true"), devices);
            Assert.Contains((EGatewayResponseTokens.Config, EGatewayConfigItems.SensorWhitelist_2, "'00:00:00:00:00:02' (2)"), devices);
            var clear = Decode(GatewayTransactions.BuildWhitelistClearTransaction(9));
            // Clearing the whitelist leads with the enable flag set to false.
            Assert.Equal((EGatewayResponseTokens.Config, EGatewayConfigItems.SensorWhitelistEnable, "false"), clear[0]);

            // There are 21 sensors, but the header at bytes 2 and 3 reads 7 and 20, so only 20 ids
            // go in. The length byte is 2 + 120 + 1 + 40 = 163, and the whole array is that plus
            // the two leading bytes, 165.
            var sensors = Enumerable.Range(1, 21).Select(i => (long)i).ToList();
            var packets = new List<byte[]> { new byte[] { 1, 2, 3 }, new byte[25] };
            byte[] cfg = GatewayTransactions.BuildSensorsCfgTransaction(7, sensors, packets);
            Assert.Equal((byte)EGatewayResponseTokens.SensorsCfg, cfg[0]);
            Assert.Equal(2 + 20 * 6 + 1 + 2 * 20, cfg[1]);
            Assert.Equal(cfg[1] + 2, cfg.Length);
            Assert.Equal(new byte[] { 7, 20 }, cfg[2..4]);
            // The first sensor id follows the two header bytes at offset 4.
            Assert.Equal(1L, BinUtils.PayloadBytesToTagId(cfg, 4));
        }

        [Fact]
        public void MegaConfigDefaultsCopyBothWaysAndBuild()
        {
            var mega = new MegaConfigureGatewayConfig();
            // A new mega config starts with an upload interval of 300.
            Assert.Equal(300, mega.DataUploadInterval);
            var cfg = new GatewayConfig();
            mega.BleMaxTripDuration = 9;
            mega.PutIntoGatewayConfig(cfg);
            Assert.Equal(9, cfg.BleMaxTripDuration);
            // The copy sets CellularContinuous to true, although the test never sets it.
            Assert.True(cfg.CellularContinuous);
            cfg.GpsStopInterval = 42;
            mega.SetFromGatewayConfig(cfg);
            Assert.Equal(42, mega.GpsStopInterval);
            var packets = Decode(GatewayTransactions.BuildMegaConfigTransaction(mega, 3));
            // The mega transaction holds 12 packets, and the last one carries configuration id 3.
            Assert.Equal(12, packets.Count);
            Assert.Contains((EGatewayResponseTokens.Config, EGatewayConfigItems.MinimumDataLogAge, "240"), packets);
            Assert.Equal("3", packets.Last().value);
        }

        [Fact]
        public void CollectedDataIsUploadedAfterTheFirstServerFails()
        {
            byte[] data = Encoding.ASCII.GetBytes("temperature records");
            var reply = GatewayUploadUtils.SendCollectedData(data, 0xA1B2C3D4E5F6, "1.2.3", true).Result;
            Assert.True(reply.IsSuccess(), reply.Summary);
            Assert.Equal(reply.Crc, reply.CalculatedCrc);
            // The stored name combines the gateway id in hex, the data length and the version. The
            // 19-byte text gives s19.
            Assert.Equal(data, m_server.GatewayUpload.Files[$"Mo_g1_A1B2C3D4E5F6_dl_s{data.Length}_v1.2.3.dat"]);

            Assert.True(GatewayUploadUtils.UploadAnyData(new byte[] { 9, 8 }, "any.dat", 0x10, "1.0").Result);
            byte[] any = m_server.GatewayUpload.Files["any.dat"];
            // UploadAnyData puts a 26-byte header before the data, with the id at offset 16, so
            // two data bytes make 28.
            Assert.Equal(26 + 2, any.Length);
            Assert.Equal(0x10L, BinUtils.PayloadBytesToTagId(any, 16));
            Assert.Equal(new byte[] { 9, 8 }, any[26..]);
        }

        [Fact]
        public void RepliesAreParsedForSuccessRefusalAndMissingEntries()
        {
            // The server refuses a body that is not a valid upload; the parsed reply carries the
            // error status and the sid from the query string.
            var bad = HttpUtils.WebRequestPostAsync(m_server.BaseUrl + "BinPost.ashx?fname=x.dat&sid=ABCD", new byte[] { 1, 2, 3, 0, 0, 0, 0 }, 5).Result;
            var refused = new GatewayUploadResponse(bad.Response);
            Assert.False(refused.IsSuccess());
            Assert.Equal(GatewayUploadResponse.StatusError, refused.Status);
            Assert.Equal("ABCD", refused.Sid);

            // A minimal success reply is the BN prefix followed by bytes whose record id reads as
            // 1. A reply of the prefix alone fails, and a reply without the prefix reports Invalid
            // prefix in its summary.
            byte[] src = { (byte)'B', (byte)'N', 1, 1, 0, 5, 8, 1, 0, 0, 0, 0, 0, 0, 0 };
            var ok = new GatewayUploadResponse(src);
            Assert.True(ok.IsSuccess());
            Assert.Equal(1UL, ok.RecordID);
            Assert.False(new GatewayUploadResponse(new byte[] { (byte)'B', (byte)'N' }).IsSuccess());
            Assert.Contains("Invalid prefix", new GatewayUploadResponse(new byte[] { 1, 2, 3 }).Summary);
            // A closed port gives a null Response instead of an exception.
            Assert.Null(HttpUtils.WebRequestPostAsync("http://127.0.0.1:1/none", new byte[1], 2).Result.Response);
        }

        [Fact]
        public void WaspStatsCountAndPackTheirBlock()
        {
            var stats = new WaspStats();
            // The non-numeric middle part of the version becomes 0, so 3.x.7 reads back as 3.0.7
            // and packs as 3, 0, 7, 0.
            stats.SetVersion("3.x.7");
            stats.DiscoveryStart();
            stats.AddDiscovered();
            stats.AddDiscovered();
            stats.DiscoveryEnd();
            stats.AddRecord();
            stats.AddSendError();
            stats.AddModemReset();
            var block = new byte[WaspStats.WaspStatsSize];
            stats.BuildStatsBuffer(block);
            Assert.Equal("3.0.7", stats.GetVersion());
            Assert.Equal(new byte[] { 3, 0, 7, 0 }, block[..4]);
            // The counters sit at fixed offsets: the two discoveries appear at offset 10 and at
            // byte 12, one record at 13, one send error at 19 and one modem reset at byte 21.
            Assert.Equal(2, BinUtils.PayloadBytesToUInt16(block, 10));
            Assert.Equal(2, block[12]);
            Assert.Equal(1, BinUtils.PayloadBytesToUInt16(block, 13));
            Assert.Equal(1, BinUtils.PayloadBytesToUInt16(block, 19));
            Assert.Equal(1, block[21]);
            Assert.True(BinUtils.PayloadBytesToUInt16(block, 8) < 5);

            var ms = new MemoryStream();
            GatewayUploadUtils.BuildXmitHeader(ms, 0x10, 1000, stats);
            byte[] header = ms.ToArray();
            // The transmit header is 26 bytes followed by the stats block. Byte 9 holds 16 plus
            // the block size, and the block is copied in at offset 26.
            Assert.Equal(26 + WaspStats.WaspStatsSize, header.Length);
            Assert.Equal(16 + WaspStats.WaspStatsSize, header[9]);
            Assert.Equal(block[..4], header[26..30]);
        }
    }
}
