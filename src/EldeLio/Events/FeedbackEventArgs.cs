/*
 * Event payload pairing a feedback category with its message text; both are set once in the
 * constructor and are read-only afterwards.
 */
using System;
namespace EldeLio.Events
{
    //-----------------------------------------------------------------------------------
    public class FeedbackEventArgs : EventArgs
    {
        public FeedbackEventType FType { get; private set; }
        public string Message { get; private set; }

        public FeedbackEventArgs(FeedbackEventType type, string text)
        {
            FType= type;
            Message= text;
        }
    }
}
