/*
 * Supplies the two events every provider raises: Feedback for error messages, and RequestComplete
 * for the status code and typed result. Both are raised on whichever thread calls the protected
 * methods, which for the shown providers is a thread-pool thread.
 */
using EldeLio.Events;
using System;

namespace EldeLio.Providers
{
    public abstract class ProviderBase<T>
    {
        public event EventHandler<ResponseDataEventArgs<T>> RequestComplete;

        private void OnRequestComplete(ResponseDataEventArgs<T> e)
        {
            this.RequestComplete?.Invoke(this, e);
        }

        protected void OnRequestComplete(int statusCode, T response)
        {
            if (RequestComplete != null)
                OnRequestComplete(new ResponseDataEventArgs<T>(statusCode, response));
        }



        public event EventHandler<FeedbackEventArgs> Feedback;

        private void OnFeedback(FeedbackEventArgs e)
        {
            Feedback?.Invoke(this, e);
        }

        protected void OnFeedback(FeedbackEventType type, string text)
        {
            OnFeedback(new FeedbackEventArgs(type, text));
        }
    }
}
