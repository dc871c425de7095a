namespace Common
{
    /// <summary>
    /// State of a batch print run.
    /// </summary>
    public enum CurrentState
    {
        Stopped,
        Printing,
        Stopping,
        Aborting,
    }
}
