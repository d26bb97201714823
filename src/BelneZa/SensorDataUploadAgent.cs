/*
 * Uploads collected sensor bytes through GatewayUploadUtils and reports the outcome.
 * SendCollectedData raises SendFinished once per call. When the upload returns, it passes the
 * gateway's success flag and response; when the upload throws or there is no data, it passes false
 * with no response. Feedback messages are sent along the way.
 */
using System;
using EldeLio.Events;
using EldeLio.Gateways;

namespace BelneZa
{
    public class SensorDataUploadAgent
    {
        public class SendFinishedEventArgs : EventArgs
        {
            public bool Success { get; set; }
            public GatewayUploadResponse Response { get; set; }
            public SendFinishedEventArgs(bool success, GatewayUploadResponse response)
            {
                Success = success;
                Response = response;
            }
        }

        public event EventHandler<FeedbackEventArgs> Feedback = delegate { };
        public event EventHandler<SendFinishedEventArgs> SendFinished = delegate { };

        /// <summary>
        /// Because this is async void, callers cannot await it and learn the result only from
        /// SendFinished. Exceptions from the upload are caught here, so none escape. Null or empty
        /// data fails without any Feedback message.
        /// </summary>
        public async void SendCollectedData(byte[] data, long gatewayId, string codeVersion,
                                            bool isDownload, int timeoutSec = 10)
        {
            if (data != null && data.Length > 0)
            {
                ShowFeedback("Sending data...");

                try
                {
                    GatewayUploadResponse gur = await GatewayUploadUtils.SendCollectedData(data, gatewayId,
                                                                         codeVersion, isDownload);
                    ShowFeedback(String.Format("Sending complete. Status: {0}", gur.IsSuccess()));
                    OnSendFinished(gur.IsSuccess(), gur);
                }
                catch (Exception ex)
                {
                    ShowFeedback(ex.Message);
                    OnSendFinished(false, null);
                }
            }
            else
            {
                OnSendFinished(false, null);
            }
        }

        private void OnSendFinished(bool success, GatewayUploadResponse gur)
        {
            SendFinished(this, new SendFinishedEventArgs(success, gur));
        }

        private void ShowFeedback(string text)
        {
            Feedback(this, new FeedbackEventArgs(FeedbackEventType.Dbg, text));
        }

    }
}
