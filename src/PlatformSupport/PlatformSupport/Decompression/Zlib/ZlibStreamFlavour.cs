/*
 * Declares zlib stream flavors; DEFLATE and GZIP follow ZLIB at 1951 and 1952.
 */
namespace BestHTTP.Decompression.Zlib
{
    internal enum ZlibStreamFlavor
    {
        ZLIB  = 1950,
        DEFLATE,
        GZIP
    }
}
