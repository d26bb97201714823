/*
 * Runs one record download from a connected sensor over Bluetooth as a chain of request/response
 * steps. DownloadDevice subscribes to Bluetooth responses, arms a watchdog and asks for the tag
 * ID. Each reply lands in BNTagResponseUpdated, which reads m_downloadStep to decide what the
 * reply means and which request to send next: code version, download init, repeated data portions,
 * then erase or acknowledge. Received bytes are stored after a 26-byte header built from the tag
 * ID, the local address and the current epoch. Every exit, a watchdog timeout included, goes
 * through SignalDownloadComplete, which unsubscribes, disarms, may disconnect and raises
 * DownloadFinished with the buffer.
 */
using System;
using System.Text;
using EldeLio.AppUtils;
using EldeLio.Events;
using EldeLio.HbUtils;
using EldeLio.Utils;

namespace BelneZa
{
    public class HbDownloadAgent
    {
        /// <summary>
        /// Values held in m_downloadStep. Each Request method sets its step before sending, so the
        /// next reply is routed to the matching branch. NONE is only the initial value, and while
        /// it holds, replies match no branch and only refresh the watchdog.
        /// </summary>
        public const int REC_DOWNLOAD_STEP_NONE = -1;
        public const int REC_DOWNLOAD_STEP_1_TAG_ID = 1;
        public const int REC_DOWNLOAD_STEP_2_VERSION = 2;
        public const int REC_DOWNLOAD_STEP_3_INIT = 3;
        public const int REC_DOWNLOAD_STEP_4_DATA = 4;
        public const int REC_DOWNLOAD_STEP_5_ACK = 5;
        public const int REC_DOWNLOAD_STEP_6_ERASE = 6;


        /// <summary>
        /// Raised once per download. It carries the last tag ID read, which is kept from an earlier
        /// run if step 1 never answered, and the buffer, which is null when the data phase never
        /// started.
        /// </summary>
        public class DownloadFinishedEventArgs : EventArgs
        {
            public bool Success;
            public UInt64 TagId;
            public byte[] Bytes;
            public int Step;
        }

        public class DownloadProgressArgs
        {
            /// <summary>
            /// Fraction from 0 to 1 of the whole buffer, with the header counted in both the filled
            /// part and the total.
            /// </summary>
            public float Progress;
        }

        private readonly IBTCentralInterface m_ble;
        /// <summary>
        /// Days of history to ask for. It becomes 14 when the caller passes zero or less, and again
        /// in RequestDataSendInit when it is outside 1..365.
        /// </summary>
        private int m_downloadDays = 14;
        private bool m_forcedDownload;
        private int m_downloadStep = REC_DOWNLOAD_STEP_NONE;
        private UInt64 m_tagId;
        /// <summary>
        /// Refreshed by every reply. When it fires, the download ends as a failure.
        /// </summary>
        private readonly MWatchdog m_watchdog;

        private const int XmitPayloadSize = 16;
        private const int XmitRecordSize = 26;             // 10 header + 16 payload
        /// <summary>
        /// Caps the data part of the buffer. An init reply announcing this many bytes or more is
        /// refused outright.
        /// </summary>
        private const int MaxDownloadSize = 65536;
        /// <summary>
        /// Counts data bytes only. By contrast, m_downloadedSize counts from the start of the
        /// buffer, so it begins at XmitRecordSize and the data phase ends when it reaches
        /// m_sizeToDownload + XmitRecordSize.
        /// </summary>
        private int m_sizeToDownload;
        private int m_downloadedSize;
        private byte[] m_byteBuffer;
        private DateTime m_downloadStart;
        private int m_downloadLoopCounter;

        public bool DisconnectWhenDone { get; set; }

        /// <summary>
        /// Each event starts with an empty delegate, so raising it needs no null check.
        /// </summary>
        public event EventHandler<FeedbackEventArgs> Feedback = delegate { };
        public event EventHandler<DownloadFinishedEventArgs> DownloadFinished = delegate { };
        public event EventHandler<DownloadProgressArgs> DownloadProgress = delegate { };

        public HbDownloadAgent(IBTCentralInterface ble)
        {
            // The link is dropped after each download unless a caller clears this.
            DisconnectWhenDone = true;
            m_ble = ble;
            m_tagId = 0;
            m_watchdog = new MWatchdog();
            // A timeout ends the run through the same path as any other outcome, so the handler is
            // removed and DownloadFinished is still raised.
            m_watchdog.TimeoutDetected += (a, b) =>
            {
                ShowFeedback("Watchdog timeout!");
                SignalDownloadComplete(false);
            };
        }

        /// <summary>
        /// Removes the response handler if it is still attached. Removing a handler that is not
        /// attached has no effect.
        /// </summary>
        ~HbDownloadAgent()
        {
            if (m_ble != null)
            {
                m_ble.BTResponse -= BTResponseHandler;
            }
        }

        public void DownloadDevice(int days, bool forcedDownload)
        {
            // Clearing the buffer makes a run that ends before the data phase report null Bytes.
            // Without a Bluetooth interface, failure is signalled at once.
            m_downloadDays = (days > 0) ? days : 14;
            m_forcedDownload = forcedDownload;
            m_byteBuffer = null;

            if (m_ble != null)
            {
                // The handler is subscribed and the watchdog armed before the first request, so
                // neither the reply nor a silent device goes unnoticed.
                m_ble.BTResponse += BTResponseHandler;

                m_watchdog?.StartWatchdog(3000);
                RequestTagId();
            }
            else
            {
                SignalDownloadComplete(false);
            }
        }

        private void BTResponseHandler(object sender, BTResponseEventArgs e)
        {
            BNTagResponseUpdated(e.Bytes);
        }

        private void ShowFeedback(string text)
        {
            Feedback(this, new FeedbackEventArgs(FeedbackEventType.Dbg, text));
        }

        /// <summary>
        /// Single exit for every outcome. Unsubscribing comes first, so no later reply re-enters
        /// the step dispatch after the finish event.
        /// </summary>
        private void SignalDownloadComplete(bool success)
        {
            ShowFeedback("Signalling download complete. Success: " + success);
            if (m_ble != null)
            {
                m_ble.BTResponse -= BTResponseHandler;
            }
            m_watchdog?.Disarm();

            if (DisconnectWhenDone && m_ble != null)
            {
                m_ble.Disconnect();
            }

            DownloadFinishedEventArgs dfea = new DownloadFinishedEventArgs();
            dfea.TagId = m_tagId;
            dfea.Bytes = m_byteBuffer;
            dfea.Success = success;
            DownloadFinished(this, dfea);
        }

        private void ShowProgress(float progress)
        {
            DownloadProgressArgs args = new DownloadProgressArgs();
            args.Progress = progress;
            Console.WriteLine("Progress: {0}", progress);
            DownloadProgress(this, args);
        }

        private void RequestTagId()
        {
            // #1 - Let's start with requesting the TagId
            m_downloadStep = REC_DOWNLOAD_STEP_1_TAG_ID;
            ShowFeedback("Requesting device ID...");
            // With ?. nothing is sent when BnSensor is null. The step is still set, so only the
            // watchdog will end the run.
            m_ble.BnSensor?.SendComplexCommand(0, 3);
        }

        private void RequestCodeVersion()
        {
            // #2 - Request sensor's code version
            m_downloadStep = REC_DOWNLOAD_STEP_2_VERSION;
            ShowFeedback("Requesting code version...");
            m_ble.BnSensor?.SendComplexCommand(0, 9);
        }

        private void RequestDataSendInit()
        {
            // #3 - Give it the go-ahead, it will respond with the data size to be downloaded
            ShowFeedback("Setting data download init...");
            m_downloadStep = REC_DOWNLOAD_STEP_3_INIT;
            // Builds that IsSensorHBShip recognises take a three-byte parameter block, and other
            // builds get a bare command.
            if (BNTagDefines.IsSensorHBShip(m_ble.ConnectedDevice.VersionBuild))
            {
                if (m_downloadDays < 1 || m_downloadDays > 365)
                {
                    m_downloadDays = 14;
                }

                // Byte 0 selects a forced (2) or normal (1) download, and bytes 1-2 hold the
                // period in hours, e.g. 14 days gives 336. The 1..365 check keeps the hours at or
                // below 8760, which fits the UInt16.
                byte[] data = new byte[3];
                data[0] = (byte)(m_forcedDownload ? 2 : 1);

                BinUtils.UInt16ToPayloadBytes((UInt16)(m_downloadDays * 24), data, 1);
                m_ble.BnSensor?.SendComplexCommandByteBuffer(0, 30, data);
            }
            else
            {
                m_ble.BnSensor?.SendComplexCommand(0, 31);
            }
        }
        
        /// <summary>
        /// Allocates the header plus the data, writes the header, then sets the fill count just
        /// past the header so the portions land after it.
        /// </summary>
        private void BeginDownloadingData(int size)
        {
            m_downloadStep = REC_DOWNLOAD_STEP_4_DATA;
            m_sizeToDownload = size;
            if (m_sizeToDownload > MaxDownloadSize)
            {
                m_sizeToDownload = MaxDownloadSize;
            }
            ShowFeedback(String.Format("Will download {0} B", m_sizeToDownload));

            m_byteBuffer = new byte[m_sizeToDownload + XmitRecordSize];
            for (int i = 0; i < m_sizeToDownload + XmitRecordSize; i++)
            {
                m_byteBuffer[i] = 0;
            }

            // Must follow the allocation, because BuildXmitData returns without writing when the
            // buffer is null.
            BuildXmitData();

            m_downloadLoopCounter = 0;

            m_downloadedSize = XmitRecordSize;

            m_downloadStart = DateTime.Now;
            ShowProgress(0.0f);
            RequestNextDataPortion();
        }

        /// <summary>
        /// Leaves m_downloadStep at the data step, so each reply keeps going to
        /// AcceptDownloadedData.
        /// </summary>
        private void RequestNextDataPortion()
        {
            // Request next 16 B of data
            m_ble.BnSensor?.SendComplexCommand(0, 34);
        }

        private void AckDownloadedRecords()
        {
            // Acknowledge received data
            ShowFeedback("Acknowledging data...");
            m_downloadStep = REC_DOWNLOAD_STEP_5_ACK;
            m_ble.BnSensor?.SendComplexCommand(0, 35);
        }

        private void EraseRdb()
        {
            ShowFeedback("Erasing records database...");
            m_downloadStep = REC_DOWNLOAD_STEP_6_ERASE;
            m_ble.BnSensor?.SendComplexCommand(0, 36);
        }
        
        // Called when a response to a BLE request is received
        
        private void BNTagResponseUpdated(byte[] respData)
        {
            m_watchdog?.StillAlive();

            // Byte 2 of every reply is read as a status code, but only the init step checks it.
            int respCode = respData[2];

            if (m_downloadStep == REC_DOWNLOAD_STEP_1_TAG_ID)
            {
                // Respond with TagId
                m_tagId = BinUtils.BytesToTagIdRevOrder(respData, 3);
                string tagIdStr = AddressUtils.LongToHex(
                    (long)m_tagId, AddressUtils.HexAddressSyntax.Smart);
                ShowFeedback(String.Format("Tag ID: {0}", tagIdStr));
                RequestCodeVersion();
            }
            else if (m_downloadStep == REC_DOWNLOAD_STEP_2_VERSION)
            {
                // Respond with Code version
                m_ble.ConnectedDevice.ParseDeviceVersion(respData, 3);
                ShowFeedback(String.Format("Code version: {0}", m_ble.ConnectedDevice.GetVersionString(true)));
                RequestDataSendInit();
            }
            else if (m_downloadStep == REC_DOWNLOAD_STEP_3_INIT)
            {
                // Status 0 carries a byte count at offset 3. For example, 0 ends as a success with
                // null Bytes, 70000 is refused as a failure, and 500 starts the data phase. Status
                // 5 is also treated as nothing to download.
                if (respCode == 0)
                {
                    UInt32 size = BinUtils.PayloadBytesToUInt32(respData, 3);
                    if (size > 0)
                    {
                        if (size < MaxDownloadSize)
                        {
                            ShowFeedback(String.Format("{0} B to download", size));
                            BeginDownloadingData((int)size);
                        }
                        else
                        {
                            ShowFeedback(String.Format("Too much data?!? ({0} B)", size));
                            SignalDownloadComplete(false);
                        }
                    }
                    else
                    {
                        ShowFeedback("No data to download");
                        SignalDownloadComplete(true);
                    }
                }
                else if (respCode == 5)
                {
                    ShowFeedback("No data to download");
                    SignalDownloadComplete(true);
                }
                else
                {
                    ShowFeedback(String.Format("Error {0} when requesting data", respCode));
                    SignalDownloadComplete(false);
                }
            }
            else if (m_downloadStep == REC_DOWNLOAD_STEP_4_DATA)
            {
                // Parse data
                AcceptDownloadedData(respData);
            }
            else if (m_downloadStep == REC_DOWNLOAD_STEP_5_ACK)
            {
                // Any reply at the acknowledge or erase step finishes the run as a success.
                ShowFeedback("Downloaded data acknowledged");
                SignalDownloadComplete(true);
            }
            else if (m_downloadStep == REC_DOWNLOAD_STEP_6_ERASE)
            {
                ShowFeedback("Downloaded data erased");
                SignalDownloadComplete(true);
            }
        }

        /// <summary>
        /// Example with 30 data bytes: the total is 56 and the count starts at 26. The first reply
        /// fills bytes 26..45, leaving the count at 46 and progress at 46/56. The second reply
        /// fills 46..55 and drops its last 10 bytes, bringing the count to 56, which completes the
        /// download. m_downloadLoopCounter only counts replies.
        /// </summary>
        private void AcceptDownloadedData(byte[] respData)
        {
            m_downloadLoopCounter++;

            // Each response is copied whole, 20 bytes at a time, and the guard drops bytes past
            // the end. Only the bytes that fit are counted, so the count ends at the real total.
            for (int i = 0; i < 20; i++)
            {
                if (m_downloadedSize + i < m_sizeToDownload + XmitRecordSize)
                {
                    m_byteBuffer[m_downloadedSize + i] = respData[i];
                }
            }
            m_downloadedSize = Math.Min(m_downloadedSize + 20, m_sizeToDownload + XmitRecordSize);

            ShowProgress((float)m_downloadedSize / (m_sizeToDownload + XmitRecordSize));

            if (m_downloadedSize >= m_sizeToDownload + XmitRecordSize)
            {
                DateTime cur = DateTime.Now;
                TimeSpan diff = cur - m_downloadStart;
                ShowFeedback(String.Format("Download complete. Size: {0}, time: {1}s", m_downloadedSize, diff.TotalSeconds));
                // Builds that IsSensorHB recognises get the erase command and others get the
                // acknowledge. Either way, one more reply is awaited before finishing.
                if (BNTagDefines.IsSensorHB(m_ble.ConnectedDevice.VersionBuild))
                {
                    EraseRdb();
                }
                else
                {
                    AckDownloadedRecords();
                }
            }
            else
            {
                RequestNextDataPortion();
            }
        }

        /// <summary>
        /// Writes the 26-byte header: ten header bytes, with byte 9 holding the 16-byte payload
        /// size, then six tag-ID bytes, six local-address bytes and a four-byte epoch. BitConverter
        /// uses the machine's byte order, so on a little-endian host each copy takes the low-order
        /// bytes first.
        /// </summary>
        private void BuildXmitData()
        {
            if (m_byteBuffer == null) return;

            for (int i = 0; i < XmitRecordSize; i++)
            {
                m_byteBuffer[i] = 0;
            }

            m_byteBuffer[0] = 1;

            m_byteBuffer[4] = 2;
            m_byteBuffer[5] = 1;
            m_byteBuffer[9] = XmitPayloadSize;

            // Next 6 B: tag addr
            byte[] buff = BitConverter.GetBytes(m_tagId);
            Array.Copy(buff, 0, m_byteBuffer, 10, 6);

            // Next 6 B: gateway addr, use regId (e.g. Bluetooth Address)
            ulong localAddress = (ulong)AppCache.Settings.LocalAddress;
            buff = BitConverter.GetBytes(localAddress);
            Array.Copy(buff, 0, m_byteBuffer, 16, 6);

            // Last 4 B: dwn epoch
            uint epoch = DateTimeTools.GetCurrentEpoch();
            buff = BitConverter.GetBytes(epoch);
            Array.Copy(buff, 0, m_byteBuffer, 22, 4);
        }
    }
}
