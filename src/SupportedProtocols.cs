namespace BestHTTP
{
    /// <summary>
    /// To what protocol (HTTP or WebSocket) the request is upgraded to.
    /// </summary>
    internal enum SupportedProtocols
    {
        HTTP,
        WebSocket
    }
}
