namespace EldeLio.Events
{
    /// <summary>
    /// Kind of feedback carried by FeedbackEventArgs: errors, debug traces and information.
    /// </summary>
    public enum FeedbackEventType
    {
        Err,
        Dbg,
        Inf
    }
}
