namespace Ionic.Zlib
{
    /// <summary>
    /// Explicit 0 and 1; Compress is the default.
    /// </summary>
    public enum CompressionMode
    {
        /// Used to indicate that the underlying stream is to be compressed.
        Compress = 0, 
            
        /// Used to indicate that the underlying stream is to be decompressed.
        Decompress = 1
    }

}
