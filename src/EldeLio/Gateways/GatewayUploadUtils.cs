/*
 * Packages binary records for upload and posts them to a rotating list of gateway servers over
 * HTTP. Callers either build a header with BuildXmitHeader and append their payload, or use
 * UploadAnyData, which does both. SendCollectedData then appends a 4-byte byte-sum checksum,
 * builds a URL for the current server and posts. A failed or missing reply advances the shared
 * static server index and retries once on the next server. That index stays moved for all later
 * uploads. Server replies are parsed by GatewayUploadResponse, whose IsSuccess decides whether to
 * retry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using EldeLio.Http;
using EldeLio.Utils;

namespace EldeLio.Gateways
{
    public static class GatewayUploadUtils
    {
        /// <summary>
        /// Server base URLs, fixed once by the static constructor; m_crrGateway indexes into this
        /// list and is shared by every caller.
        /// </summary>
        private static readonly List<string> m_gateways;
        private static int m_crrGateway;
        /// <summary>
        /// Bytes after the 10-byte prefix when no stats are sent: 6 zero bytes, 6 address bytes and
        /// 4 epoch bytes.
        /// </summary>
        private const int XmitWaspBaseSize= 16;

        /// <summary>
        /// Runs once before first use, so later changes to LibSettings.GatewayUploadServers are not
        /// picked up; the settings list is copied, not shared.
        /// </summary>
        static GatewayUploadUtils()
        {
            // LibSettings.GatewayUploadServers, when set, replaces the built-in servers.
            m_gateways= LibSettings.GatewayUploadServers != null
                ? new List<string>(LibSettings.GatewayUploadServers)
                : new List<string>{"http://gateway-one.example", "http://gateway-two.example"};
            m_crrGateway= 0;
        }

        // with stats
        public static void BuildXmitHeader(System.IO.MemoryStream ms, long localAddress, uint epoch, WaspStats stats, byte recSubtype= 0x06)
        {
            ms.WriteByte(1);                         // Ver MSB
            ms.WriteByte(0);                         // Ver LSB
            ms.WriteByte(0);                         // Type MSB
            ms.WriteByte(0);                         // Type LSB
            ms.WriteByte(2);                         // Subtype MSB
            ms.WriteByte(recSubtype);                // Subtype LSB
            ms.WriteByte(0);                         // token count MSB
            ms.WriteByte(0);                         // token count LSB

            ms.WriteByte(0);                         // data size MSB
            // Data size counts the bytes after this field: 16 base bytes plus the 23 stats bytes
            // gives 39, so the header totals 10 + 39 = 49 bytes.
            ms.WriteByte(XmitWaspBaseSize + WaspStats.WaspStatsSize);   // data size LSB

            for (int i= 0; i < 6; i++)              // 2 reserved + 4 bytes timestamp
            {
                ms.WriteByte(0);
            }

            var temp= new byte[6];
            BinUtils.TagIdToPayloadBytes(localAddress, temp, 0);
            ms.Write(temp, 0, 6);

            // The 6-byte buffer is reused here; only its first 4 bytes are written and sent for
            // the epoch.
            BinUtils.UInt32ToPayloadBytes(epoch, temp, 0);
            ms.Write(temp, 0, 4);

            temp= new byte[WaspStats.WaspStatsSize];
            stats.BuildStatsBuffer(temp);
            ms.Write(temp, 0, WaspStats.WaspStatsSize);
        }

        // no stats
        public static void BuildXmitHeader(System.IO.MemoryStream ms, long localAddress, uint epoch, byte recSubtype= 0x06)
        {
            ms.WriteByte(1);                         // Ver MSB
            ms.WriteByte(0);                         // Ver LSB
            ms.WriteByte(0);                         // Type MSB
            ms.WriteByte(0);                         // Type LSB
            ms.WriteByte(2);                         // Subtype MSB
            ms.WriteByte(recSubtype);                // Subtype LSB
            ms.WriteByte(0);                         // token count MSB
            ms.WriteByte(0);                         // token count LSB

            ms.WriteByte(0);                         // data size MSB
            ms.WriteByte(XmitWaspBaseSize);          // data size LSB

            for (int i= 0; i < 6; i++)              // 2 reserved + 4 bytes timestamp
            {
                ms.WriteByte(0);
            }

            var temp= new byte[6];
            BinUtils.TagIdToPayloadBytes(localAddress, temp, 0);
            ms.Write(temp, 0, 6);

            BinUtils.UInt32ToPayloadBytes(epoch, temp, 0);
            ms.Write(temp, 0, 4);
        }

        public static async Task<GatewayUploadResponse> SendCollectedData(byte[] data, long gatewayId, string codeVersion, bool isDownload, string forcedName= null)
        {
            // Starts from an unparsed response (Status -1), which is what gets returned if an
            // exception occurs before any reply is parsed.
            GatewayUploadResponse gur= new GatewayUploadResponse(null);

            try
            {
                // The checksum is the plain sum of all data bytes in a uint, wrapping modulo 2^32;
                // for example, bytes 0x01 and 0xFF sum to 256. A null data array throws here and
                // ends in the catch.
                uint crc= 0;
                for (int i=0; i < data.Length; i++)
                {
                    crc+= data[i];
                }
                var crcStream= new byte[4];
                BinUtils.UInt32ToPayloadBytes(crc, crcStream, 0);

                var ms= new System.IO.MemoryStream();
                ms.Write(data, 0, data.Length);
                ms.Write(crcStream, 0, crcStream.Length);

                byte[] bytesToSend= ms.ToArray();

                // The length passed includes the 4 checksum bytes; BuildFName subtracts them
                // again.
                string url= BuildUrl(gatewayId, bytesToSend.Length, isDownload, codeVersion, forcedName);

                HttpUtils.PostResponse resp = await HttpUtils.WebRequestPostAsync(url, bytesToSend, 10);

                // A null reply (resp or its Response null) parses to Status -1, which IsSuccess
                // rejects, so it triggers the retry below.
                gur= new GatewayUploadResponse(resp?.Response);
                if (!gur.IsSuccess())
                {
                    // If not success we try the next server.
                    UseNextGateway();
                    // Rebuilt so the URL points at the next server, with a fresh session id and,
                    // unless a name was forced, a file name carrying the new index.
                    url= BuildUrl(gatewayId, bytesToSend.Length, isDownload, codeVersion, forcedName);
                    resp= await HttpUtils.WebRequestPostAsync(url, bytesToSend, 10);
                    gur= new GatewayUploadResponse(resp?.Response);
                }
            }
            catch (Exception ex)
            {
                // Errors from either post are only written to the console; the caller gets the
                // last response that was parsed.
                Console.WriteLine(ex);
            }

            return gur;
        }


        public static async Task<bool> UploadAnyData(byte[] data, string name, long gwAddress, string appVersion)
        {
            var ms= new System.IO.MemoryStream();
            // Header without stats, subtype 0 and the current UTC time as epoch; the caller's name
            // is forced as the upload file name, and the data is flagged as a download.
            BuildXmitHeader(ms, gwAddress, DateTimeTools.DateToEpoch(DateTime.UtcNow), 0);
            ms.Write(data, 0, data.Length);
            GatewayUploadResponse gur = await SendCollectedData(ms.ToArray(), gwAddress, appVersion, true, name);
            return gur?.IsSuccess() ?? false;
        }


        private static string BuildUrl(long tagId, int dataSize, bool isDownload, string version, string forcedName)
        {
            string fname= string.IsNullOrWhiteSpace(forcedName)
                              ? BuildFName(tagId, dataSize, isDownload, version)
                              : forcedName;
            string sid= BuildRandomSessionId();
            string url= string.Format("{0}/BinPost.ashx?dest=1&opt=1&fname={1}&sid={2}&crc=4", m_gateways[m_crrGateway], fname, sid);
            return url;
        }

        private static string BuildFName(long tagId, int dataSize, bool isDownload, string version)
        {
            // Example: server index 1, 100 data bytes (104 sent), a download and version 2.1 give
            // Mo_g1_<hex address>_dl_s100_v2.1.dat.
            string fname= string.Format("Mo_g{0}_{1}_{2}_s{3}_v{4}.dat", m_crrGateway, AddressUtils.LongToHex(tagId, AddressUtils.HexAddressSyntax.Plain),
                isDownload ? "dl" : "fb", dataSize - 4, version);
            return fname;
        }

        private static string BuildRandomSessionId()
        {
            var sb= new StringBuilder(4);
            var rnd= new Random();
            for (int i = 0; i < 4; i++)
            {
                // Four uppercase letters A–Z; for example, random values 0, 25, 2 and 7 give
                // "AZCH".
                sb.Append((char) ('A'+rnd.Next(26)));
            }

            return sb.ToString();
        }

        private static void UseNextGateway()
        {
            // Cycles through the list and wraps around; for example, with two servers the index
            // goes 0→1→0.
            m_crrGateway++;
            if (m_crrGateway >= m_gateways.Count)
            {
                m_crrGateway= 0;
            }
        }

    }
}
