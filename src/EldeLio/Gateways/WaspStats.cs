/*
 * Keeps running gateway counters and a version number and serializes them into a fixed 23-byte
 * stats block, which GatewayUploadUtils.BuildXmitHeader appends to an upload header. Callers bump
 * counters through the Add methods and bracket each discovery pass with DiscoveryStart and
 * DiscoveryEnd. ResetStats zeroes the counters and restarts the elapsed-time baseline. A version
 * string cached in the static VersionStringCache is applied to every instance created after it is
 * set.
 */
using System;
using EldeLio.Utils;

namespace EldeLio.Gateways
{
    public class WaspStats
    {
        /// <summary>
        /// The last field is the 1-byte RSSI at offset 22, so the block ends at 22 + 1 = 23 bytes.
        /// </summary>
        public const int WaspStatsSize = 23;
        /// <summary>
        /// Read only by the constructor; setting it does not update instances that already exist.
        /// </summary>
        public static string VersionStringCache;

        private const int WASP_STAT_OFS_VERSION= 0;
        private const int WASP_STAT_OFS_CLOCK= 4;
        private const int WASP_STAT_OFS_TOT_TIME= 8;
        private const int WASP_STAT_OFS_TOT_DISCOVERED= 10;
        private const int WASP_STAT_OFS_MAX_DISCOVERED= 12;
        private const int WASP_STAT_OFS_TOT_RECORDS= 13;
        private const int WASP_STAT_OFS_TOT_UPLOADS= 15;
        private const int WASP_STAT_OFS_CONN_ERRORS= 17;
        private const int WASP_STAT_OFS_SEND_ERRORS= 19;
        private const int WASP_STAT_OFS_MODEM_RESETS= 21;
        private const int WASP_STAT_OFS_RSSI= 22;

        /// <summary>
        /// Environment.TickCount at the last ResetStats; BuildStatsBuffer measures elapsed time
        /// from this value and never moves it.
        /// </summary>
        private int m_lastClock;                 // rtc time between gateways upload
        private ushort m_totDiscovered;          // tot tags discovered
        private byte m_lastDiscovered;           // tot tags discovered in latest upload
        private byte m_maxDiscovered;            // record tags discovered in one upload cycle
        private ushort m_totRecords;             // tot discovered (regular files + latest T-Logger status adv)
        private ushort m_totUploads;             // tot uploaded records
        private ushort m_connErrors;             // number of connection errors to the cell network
        private ushort m_sendErrors;             // nubmer of attempted sends that resulted in an error
        private byte m_modemResets;              // number of times we had to reset the cell modem
        private byte m_rssi;                     // cell modem wifi rssi
        /// <summary>
        /// This is a byte, so more than 255 discoveries in one pass wrap back to 0.
        /// </summary>
        private byte m_discoveredInThisCycle;    // accumulator for discovered devices

        private byte m_versionMajor;
        private byte m_versionMinor;
        private short m_versionBuild;

        public WaspStats()
        {
            ResetStats();
            if (VersionStringCache != null)
            {
                SetVersion(VersionStringCache);
            }
        }

        /// <summary>
        /// Missing parts keep their old values, and a part that does not parse becomes 0 because
        /// TryParse sets its output to zero on failure; for example, "3.x" gives major 3, minor 0
        /// and leaves build unchanged.
        /// </summary>
        public void SetVersion(string versionString)
        {
            string[] parts= versionString.Split('.');
            if (parts.Length > 0)
            {
                byte.TryParse(parts[0], out m_versionMajor);

                if (parts.Length > 1)
                {
                    byte.TryParse(parts[1], out m_versionMinor);

                    if (parts.Length > 2)
                    {
                        short.TryParse(parts[2], out m_versionBuild);
                    }
                }
            }
        }

        public string GetVersion()
        {
            return string.Format("{0}.{1}.{2}", m_versionMajor, m_versionMinor, m_versionBuild);
        }

        public void BuildStatsBuffer(byte[] buffer)
        {
            if (buffer == null || buffer.Length < WaspStatsSize) return;            // guaranteed size

            buffer[WASP_STAT_OFS_VERSION]= m_versionMajor;
            buffer[WASP_STAT_OFS_VERSION + 1]= m_versionMinor;
            // The build number is stored low byte first: 300 (0x012C) becomes 0x2C, then 0x01.
            buffer[WASP_STAT_OFS_VERSION + 2]= (byte)m_versionBuild;
            buffer[WASP_STAT_OFS_VERSION + 3]= (byte)(m_versionBuild >> 8);

            uint crrClock= (uint) Environment.TickCount;
            BinUtils.UInt32ToPayloadBytes(crrClock, buffer, WASP_STAT_OFS_CLOCK);
            // Unsigned subtraction keeps the result right across a TickCount wraparound; for
            // example, 90,500 ms since the reset gives 90 seconds.
            uint fromLast= (crrClock - (uint) m_lastClock) / 1000;
            // Clamped to 65,535 seconds (about 18.2 hours) so it fits the 2-byte field.
            var totTime= (ushort) (fromLast > ushort.MaxValue ? ushort.MaxValue : fromLast);
            BinUtils.UInt16ToPayloadBytes(totTime, buffer, WASP_STAT_OFS_TOT_TIME);

            BinUtils.UInt16ToPayloadBytes(m_totDiscovered, buffer, WASP_STAT_OFS_TOT_DISCOVERED);
            buffer[WASP_STAT_OFS_MAX_DISCOVERED]= m_maxDiscovered;
            BinUtils.UInt16ToPayloadBytes(m_totRecords, buffer, WASP_STAT_OFS_TOT_RECORDS);
            BinUtils.UInt16ToPayloadBytes(m_totUploads, buffer, WASP_STAT_OFS_TOT_UPLOADS);
            BinUtils.UInt16ToPayloadBytes(m_connErrors, buffer, WASP_STAT_OFS_CONN_ERRORS);
            BinUtils.UInt16ToPayloadBytes(m_sendErrors, buffer, WASP_STAT_OFS_SEND_ERRORS);
            buffer[WASP_STAT_OFS_MODEM_RESETS]= m_modemResets;
            buffer[WASP_STAT_OFS_RSSI]= m_rssi;
        }

        /// <summary>
        /// Zeroes every counter and resets the elapsed-time baseline; the version fields are left
        /// as they are.
        /// </summary>
        public void ResetStats()
        {
            m_lastClock= Environment.TickCount;
            m_totDiscovered= 0;
            m_lastDiscovered= 0;
            m_maxDiscovered= 0;
            m_totRecords= 0;
            m_totUploads= 0;
            m_connErrors= 0;
            m_sendErrors= 0;
            m_modemResets= 0;
            m_rssi= 0;
            UpdateRssi();
            m_discoveredInThisCycle= 0;
        }
        public void UpdateRssi()
        {
        }

        public void DiscoveryStart()
        {
            m_discoveredInThisCycle= 0;
        }

        /// <summary>
        /// Folds the pass count into the record maximum and the last-pass value; for example, a max
        /// of 5 and a pass of 7 leaves both at 7. It then clears the accumulator for the next pass.
        /// </summary>
        public void DiscoveryEnd()
        {
            if (m_discoveredInThisCycle > m_maxDiscovered)
            {
                m_maxDiscovered= m_discoveredInThisCycle;
            }
            m_lastDiscovered= m_discoveredInThisCycle;
            m_discoveredInThisCycle= 0;
        }

        /// <summary>
        /// Counts toward both the running total and the current pass; the ushort total wraps to 0
        /// after 65,535 under C#'s default unchecked arithmetic.
        /// </summary>
        public void AddDiscovered()
        {
            m_totDiscovered++;
            m_discoveredInThisCycle++;
        }

        public void AddRecord()
        {
            m_totRecords++;
        }

        public void AddTotUploads()
        {
            m_totUploads++;
        }

        public void AddConnErrors()
        {
            m_connErrors++;
        }

        public void AddSendError()
        {
            m_sendErrors++;
        }

        /// <summary>
        /// Unlike the other counters, this one saturates at 255 instead of wrapping.
        /// </summary>
        public void AddModemReset()
        {
            if (m_modemResets < byte.MaxValue)
            {
                m_modemResets++;
            }
        }

        public ushort GetTotDiscovered()
        {
            return m_totDiscovered;
        }

        public byte GetLastDiscovered()
        {
            return m_lastDiscovered;
        }

        public byte GetMaxDiscovered()
        {
            return m_maxDiscovered;
        }

        public ushort GetTotRecords()
        {
            return m_totRecords;
        }

        public ushort GetTotUploads()
        {
            return m_totUploads;
        }

        public ushort GetConnErrors()
        {
            return m_connErrors;
        }

        public ushort GetSendErrors()
        {
            return m_sendErrors;
        }

        public byte GetModemResets()
        {
            return m_modemResets;
        }

        public byte GetWiFiRssi()
        {
            return m_rssi;
        }
    }
}
