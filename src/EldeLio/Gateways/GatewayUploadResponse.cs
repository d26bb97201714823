using System;
using System.Globalization;
using System.Text;
using EldeLio.Utils;

namespace EldeLio.Gateways
{
    /// <summary>
    /// Parses a gateway reply: "BN" prefix, then key/length/payload triples until the data runs
    /// out. Summary collects a readable trace of every field found.
    /// </summary>
    public class GatewayUploadResponse
    {
        public const int StatusUnk= -1;
        public const int StatusSuccess= 0;
        public const int StatusError= 1;

        public enum GrKeys
        {
            // key types for responses sent by servers
            Nop= 0,     // payload= NOP
            Err= 1,     // payload= error code (uint8)
            Sid= 2,     // payload= chars form of the sid (variable length) 1-more
            Crc= 3,     // payload= 32 bit crc of the packet
            Utc= 4,     // payload= epoch type utc of the reception of the packet
            Src= 5,     // payload= original id of record received than got retx for too many times
            Ext1= 250, // payload= extended package type 1. This is an extended package with
            //            applications predefined extensions.
            Ext2= 251, // payload= extended package type 2
            Ext3= 252, // payload= extended package type 3
            Ext4= 253, // payload= extended package type 4
            Ext5= 254, // payload= extended package type 5
            Ext6= 255  // payload= extended package type 6
        }

        public ulong RecordID { get; set; }
        public int Status { get; private set; }
        public uint Crc { get; private set; }
        public uint CalculatedCrc { get; private set; }
        public string Sid { get; private set; }
        public DateTime Utc { get; private set; }
        public string Summary { get; private set; }


        /// <summary>
        /// A null or too-short reply leaves Status at StatusUnk, so IsSuccess is false;
        /// SendCollectedData relies on this for its initial empty result.
        /// </summary>
        public GatewayUploadResponse(byte[] resp)
        {
            Clear();
            ParseBinaryServerResponse(resp);
        }
        public void Clear()
        {
            Status= StatusUnk;
            Crc= 0;
            CalculatedCrc= 0;
            Sid= string.Empty;
            Utc= DateTime.MinValue;
            Summary= string.Empty;
        }
        private void ParseBinaryServerResponse(byte[] resp)
        {
            var sb= new StringBuilder();

            // Fewer than two bytes cannot hold the prefix and is reported as no response.
            if (resp != null && resp.Length >= 2)
            {
                if (resp[0] == 'B' && resp[1] == 'N')
                {
                    sb.Append("Prefix=").Append("BN");
                    int ip= 2;
                    int pkttype= 0;
                    // Needs at least the key and length bytes left. Example: with 10 bytes, a pair
                    // is read only while ip is 8 or less.
                    while (ip + 1 < resp.Length && pkttype >= 0)
                    {
                        pkttype= resp[ip++];
                        var cnt= resp[ip++];
                        // A declared length running past the end stops parsing; fields already
                        // read are kept.
                        if (ip + cnt > resp.Length)
                        {
                            break;
                        }
                        switch (pkttype)
                        {
                            case (int) GrKeys.Err:                    // Error status
                                // A zero-length error entry still reads the byte at ip if the
                                // array has one.
                                if (ip < resp.Length)
                                {
                                    Status= resp[ip];
                                    sb.Append(", err=").Append(Status.ToString(CultureInfo.InvariantCulture));
                                }
                                break;
                            case (int) GrKeys.Sid:                    // Session Id
                                var bsid= new StringBuilder(cnt);
                                for (int i=0; i < cnt; i++)
                                {
                                    // Each byte becomes one char, so the session id is read as
                                    // single-byte text.
                                    bsid.Append((char) resp[ip+i]);
                                }
                                sb.Append(", sid=").Append(bsid);
                                Sid= bsid.ToString();
                                break;
                            case (int) GrKeys.Utc:                    // Timestamping
                                if (resp.Length >= ip+4)
                                {
                                    var ep= BinUtils.PayloadBytesToUInt32(resp, ip);
                                    Utc= Epoch.EpochToUTC(ep);
                                    sb.Append(", utc=").Append(Utc.ToString("f"));
                                }
                                break;
                            case (int) GrKeys.Src:
                                if (resp.Length >= ip+8)
                                {
                                    RecordID= BinUtils.PayloadBytesToUInt64(resp, ip);
                                    sb.Append(", srcid=").Append(RecordID);
                                }
                                break;
                            case (int) GrKeys.Crc:                    // Data CRC.
                                if (resp.Length >= ip+4)
                                {
                                    Crc= BinUtils.PayloadBytesToUInt32(resp, ip);
                                    sb.Append(", crc=").Append(Crc);
                                }
                                break;
                        }
                        // Skipping by the declared count keeps parsing aligned even when a payload
                        // is not used or the key is unknown.
                        ip+= cnt;
                    }

                    // calculate crc of complete packet
                    CalculatedCrc= 0;
                    // The sum stops before the trailing NOP key, its length byte and the 4 crc
                    // bytes. Example: a 20-byte reply sums bytes 0 to 13. A reply of 6 bytes or
                    // fewer adds nothing.
                    for (int i=0; i < resp.Length-1-1-4; i++) // skip last 0x0 (keyw nop) + the crc itself
                    {
                        // Additive byte sum wrapping at 32 bits, the same scheme SendCollectedData
                        // uses for outgoing data.
                        CalculatedCrc+= resp[i];
                    }
                    sb.Append(", calc crc=").Append(CalculatedCrc);
                }
                else
                {
                    sb.Append("Invalid prefix - expected 'BN'");
                }
            }
            else
            {
                sb.Append("No response received");
            }
            Summary= sb.ToString();
        }
        /// <summary>
        /// Only an explicit error entry of 0 counts as success; a reply with no error entry stays
        /// StatusUnk.
        /// </summary>
        public bool IsSuccess()
        {
            return Status == StatusSuccess;
        }
    }
}
