namespace Utilities.Progress
{
    /// <summary>
    /// NonCancelable comes first, so it is the value of default(CancelModes).
    /// </summary>
    public enum CancelModes
    {
        NonCancelable,
        Cancelable,
        Abortable,
        // Other names the callers use for the same modes.
        NotCancelable = NonCancelable,
        None = NonCancelable,
        CanCancel = Cancelable,
        CancelOnly = Cancelable,
        cancelAllowed = Cancelable,
        MarqueeNoUpdate = Cancelable
    }
}
