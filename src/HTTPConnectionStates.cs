namespace BestHTTP
{
    /// <summary>
    /// Specifies the current state of an <see cref="HTTPConnection"/>.
    /// </summary>
    internal enum HTTPConnectionStates
    {
        Initial,
        Processing,
        Redirected,
        Upgraded,
        WaitForProtocolShutdown,
        WaitForRecycle,
        Free,
        Closed
    }
}
