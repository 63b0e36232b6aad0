public class NetworkNative { }
