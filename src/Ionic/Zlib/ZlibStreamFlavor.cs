/*
 * Names three stream framings with explicit consecutive values starting at 1950.
 */
namespace Ionic.Zlib
{
    internal enum ZlibStreamFlavor {
        ZLIB        = 1950,
        DEFLATE     = 1951,
        GZIP        = 1952
    }

}
