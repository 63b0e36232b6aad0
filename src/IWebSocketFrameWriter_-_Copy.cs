/*
 * Declares a frame writer that exposes its frame type and returns bytes from Get.
 */
namespace BestHTTP.WebSocket.Frames
{
    public interface IWebSocketFrameWriter
    {
        WebSocketFrameTypes Type { get; }
        byte[] Get();
    }
}
