namespace BestHTTP
{
    /// <summary>
    /// HTTP Method types
    /// </summary>
    public enum HTTPMethods
    {
        // https://datatracker.ietf.org/doc/html/rfc9110#name-method-definitions
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch
    }
}
