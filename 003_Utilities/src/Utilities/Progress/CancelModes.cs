namespace Utilities.Progress
{
    /// <summary>
    /// NonCancelable comes first, so it is the value of default(CancelModes).
    /// </summary>
    public enum CancelModes
    {
        NonCancelable,
        Cancelable,
        Abortable
    }
}
