namespace QUALERIO
{
    /// <summary>
    /// Delegate for ready status events
    /// </summary>
    public delegate void ReadyEventHandler();
}
